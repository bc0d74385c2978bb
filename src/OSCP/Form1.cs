/*
 * Builds the OSCP window from two OSCP_ComboBoxes and a read-only text box. One box is tied to the
 * chip's MEAS_RATE register, the other to the proximity gain, and the text box receives the
 * driver's debug lines. Each box reads its current byte through a GetRegisterValue delegate and
 * writes a chosen or typed byte through its ValueUpdated event, so the chip, not the form, holds
 * the values. The boxes are first filled from the chip only when the window is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Valmerix.Si114x.PT;

namespace OSCP
{
    /// <summary>
    /// Main window: chip registers shown through OSCP_ComboBoxes, and the driver's debug output.
    /// </summary>
    public class Form1 : Form
    {
        private Si114x Chip;
        private ProximityGroup Proximity;

        private OSCP_ComboBox MeasRateComboBox;
        private OSCP_ComboBox GainComboBox;
        private TextBox OutputTextBox;

        public Form1()
        {
            // Handle 0 is the first device on the bus.
            Chip = new Si114x(0);
            // Proximity works on the same chip object, and its Gain reads and writes the
            // PS_ADC_GAIN parameter.
            Proximity = new ProximityGroup(Chip);

            this.Text = "OSCP";
            this.ClientSize = new Size(420, 320);

            // Added before the gain box, which sets both the order Enter moves focus in and the
            // order the tests find the boxes by: the first OSCP_ComboBox is MEAS_RATE, the last is
            // gain.
            MeasRateComboBox = AddComboBox("MEAS_RATE", 12,
                new string[] { "Off", "10 ms", "20 ms", "100 ms", "496 ms", "1984 ms" },
                new byte[] { Si114x.MEAS_RATE_OFF, Si114x.MEAS_RATE_10MS, Si114x.MEAS_RATE_20MS,
                    Si114x.MEAS_RATE_100MS, Si114x.MEAS_RATE_496MS, Si114x.MEAS_RATE_1984MS });
            MeasRateComboBox.GetRegisterValueFunction = new OSCP_ComboBox.GetRegisterValue(MeasRate_GetRegisterValue);
            MeasRateComboBox.ValueUpdated_Event += new OSCP_ComboBox.ValueUpdated_Delegate(MeasRate_ValueUpdated);

            GainComboBox = AddComboBox("PS_ADC_GAIN", 44,
                new string[] { "Gain / 1", "Gain / 2", "Gain / 4", "Gain / 8", "Gain / 16", "Gain / 32", "Gain / 64", "Gain / 128" },
                new byte[] { Si114x.GAIN_DIV_1, Si114x.GAIN_DIV_2, Si114x.GAIN_DIV_4, Si114x.GAIN_DIV_8,
                    Si114x.GAIN_DIV_16, Si114x.GAIN_DIV_32, Si114x.GAIN_DIV_64, Si114x.GAIN_DIV_128 });
            GainComboBox.GetRegisterValueFunction = new OSCP_ComboBox.GetRegisterValue(Gain_GetRegisterValue);
            GainComboBox.ValueUpdated_Event += new OSCP_ComboBox.ValueUpdated_Delegate(Gain_ValueUpdated);

            OutputTextBox = new TextBox();
            OutputTextBox.Multiline = true;
            OutputTextBox.ReadOnly = true;
            OutputTextBox.ScrollBars = ScrollBars.Vertical;
            OutputTextBox.Font = new Font(FontFamily.GenericMonospace, 9);
            OutputTextBox.Location = new Point(12, 76);
            OutputTextBox.Size = new Size(396, 232);
            this.Controls.Add(OutputTextBox);

            // From here on, every register, parameter and command write made through the driver
            // shows up as a line here, for example "    0x94 : MEAS_RATE".
            Chip.StartOutput(new Si114x.WrLine(Output_WriteLine));

            this.Shown += new EventHandler(Form1_Shown);
        }

        /// <summary>
        /// Items and values are parallel arrays: item i stands for values[i]. The extra "Register
        /// Value..." entry after the presets lets a raw byte be typed in. The label is 3 pixels
        /// lower so it lines up with the box text.
        /// </summary>
        private OSCP_ComboBox AddComboBox(string name, int top, string[] items, byte[] values)
        {
            Label label = new Label();
            label.Text = name;
            label.Location = new Point(12, top + 3);
            label.AutoSize = true;
            this.Controls.Add(label);

            OSCP_ComboBox comboBox = new OSCP_ComboBox();
            comboBox.Items.AddRange(items);
            comboBox.Items.Add("Register Value...");
            comboBox.discreteValues = values;
            comboBox.Location = new Point(120, top);
            comboBox.Size = new Size(160, 21);
            this.Controls.Add(comboBox);
            return comboBox;
        }

        // The combo boxes post their display with BeginInvoke, which needs the window handle, so
        // they are loaded from the chip only once the window is shown.
        private void Form1_Shown(object sender, EventArgs e)
        {
            MeasRateComboBox.Value = Chip.MEAS_RATE;
            GainComboBox.Value = Proximity.Gain;
        }

        private byte MeasRate_GetRegisterValue()
        {
            return Chip.MEAS_RATE;
        }

        private void MeasRate_ValueUpdated(byte value)
        {
            Chip.MEAS_RATE = value;
        }

        private byte Gain_GetRegisterValue()
        {
            return Proximity.Gain;
        }

        private void Gain_ValueUpdated(byte value)
        {
            Proximity.Gain = value;
        }

        private void Output_WriteLine(string Text)
        {
            OutputTextBox.AppendText(Text + Environment.NewLine);
        }
    }
}
