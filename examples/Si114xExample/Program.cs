using System;
using Valmerix.Si114x.PT;

namespace Si114xExample
{
    /// <summary>
    /// Opens the chip at handle 0, sets up proximity channel PS1 with LED1, takes one
    /// measurement and saves the configuration as text.
    /// </summary>
    class Program
    {
        static void Main()
        {
            Si114x chip = new Si114x(0);
            Console.WriteLine("Part 0x" + chip.PART_ID.ToString("X2") + ", UV " + chip.HasUV + ", LED drivers " + chip.LEDDriverCount);

            chip.StartOutput(Console.WriteLine);
            ProximityGroup proximity = new ProximityGroup(chip);
            proximity.PS1.Enabled = true;
            proximity.PS1.Input = Si114x.MUX_LARGE_IR;
            proximity.LED1Current = 0x0B;
            proximity.Gain = Si114x.GAIN_DIV_1;
            proximity.Measure();

            IRQ_SAMPLE sample = new IRQ_SAMPLE();
            chip.GetSample(sample);
            Console.WriteLine("IRQ_STATUS 0x" + sample.IRQ_STATUS.ToString("X2") + ", PS1 " + sample.PS1_DATA + ", VIS " + sample.ALS_VIS_DATA + ", IR " + sample.ALS_IR_DATA);

            chip.StopOutput();
            chip.SaveCache(Console.OpenStandardOutput());
        }
    }
}
