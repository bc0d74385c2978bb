/*
 * Tests the Si114x driver, ProximityGroup and AmbientLightGroup, checking each effect through the
 * driver's properties and also by reading device registers directly through the toolkit's SMBus
 * calls. Every test starts with Open, which resets the device and sets its part number before
 * building the driver, so each test begins from power-on values on its own handle. The save and
 * restore tests move configurations through MemoryStreams in both the text and the binary format.
 * The interrupt tests take samples that the driver's polling thread hands to a delegate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Valmerix.Si114x.PT;
using Xunit;

namespace Tests
{
    // The driver on the device stand-in. Handles 1 and 2 belong to these tests; the OSCP tests use
    // handle 0.
    public class DriverTests
    {
        /// <summary>
        /// These toolkit calls bypass the driver and its cache, so they show what really reached
        /// the device. They are internal because OSCPTests uses them too.
        /// </summary>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        internal static extern short PT_i2c_smbus_read_byte_data(int device_handle, byte command);
        [DllImport("Si114x_PGM_Toolkit.dll")]
        internal static extern short PT_i2c_smbus_write_byte_data(int device_handle, byte command, byte data);
        /// <summary>
        /// Used only to check that the interrupt queue is empty, by comparing its result with
        /// NO_ERROR.
        /// </summary>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        internal static extern short PT_si114x_irq_queue_pop(int device_handle, [In, MarshalAs(UnmanagedType.LPStruct)] IRQ_SAMPLE sample);

        // Puts the chip back to power-on, makes it the given part, and opens it.
        static Si114x Open(int handle = 1, byte part = Si114x.PART_SI1145)
        {
            // The reset is written before the part number, and both come before the driver is
            // built, so the new Si114x reads the chosen part.
            PT_i2c_smbus_write_byte_data(handle, 0x18, Si114x._RESET);
            PT_i2c_smbus_write_byte_data(handle, 0x00, part);
            return new Si114x(handle);
        }

        static byte Device(byte register, int handle = 1)
        {
            // Reads one register straight from the device and keeps the low byte of the short
            // result.
            return (byte)PT_i2c_smbus_read_byte_data(handle, register);
        }

        static string Saved(Si114x chip)
        {
            // Decodes SaveCache's text output as ASCII; Restore encodes the same way, so a Saved
            // string can be passed straight back.
            MemoryStream stream = new MemoryStream();
            chip.SaveCache(stream);
            return Encoding.ASCII.GetString(stream.ToArray());
        }

        static void Restore(Si114x chip, string text)
        {
            chip.RestoreCache(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        /// <summary>
        /// PART_SI1145 must report UV and one LED driver, PART_SI1143 no UV and three drivers. Both
        /// must report SEQ_A10 and a cache that matches the device.
        /// </summary>
        [Theory]
        [InlineData(Si114x.PART_SI1145, true, 1)]
        [InlineData(Si114x.PART_SI1143, false, 3)]
        public void OpeningNamesThePart(byte part, bool hasUV, int leds)
        {
            Si114x chip = Open(1, part);

            Assert.Equal(part, chip.PART_ID);
            Assert.Equal(Si114x.SEQ_A10, chip.SEQ_ID);
            Assert.Equal(hasUV, chip.HasUV);
            Assert.Equal(leds, chip.LEDDriverCount);
            Assert.True(chip.isDeviceCurrent);
        }

        [Fact]
        public void HandleWithNoDeviceIsRefused()
        {
            // Handle 16 has no device, so the constructor's first write, to COMMAND, fails and
            // raises an IOException instead of returning a chip.
            IOException error = Assert.Throws<IOException>(() => new Si114x(16));
            Assert.Equal("Cannot write COMMAND", error.Message);
        }

        [Fact]
        public void RegistersAreWrittenThroughTheCache()
        {
            Si114x chip = Open();

            // With the switch on, a property write updates both the cache and the register.
            // PS_LED21 lands at 0x0F, and the 16-bit ALS_HI_TH value 0x1234 is split low byte
            // first: 0x34 at 0x0D, 0x12 at 0x0E.
            chip.PS_LED21 = 0x3A;
            chip.ALS_HI_TH = 0x1234;

            Assert.Equal(0x3A, Device(0x0F));
            Assert.Equal(0x34, Device(0x0D));
            Assert.Equal(0x12, Device(0x0E));
            Assert.Equal(0x1234, chip.ALS_HI_TH);
        }

        [Fact]
        public void CacheSwitchOffHoldsWritesUntilSwitchedOn()
        {
            Si114x chip = Open();

            // With the switch off, writes stay in the cache. PS_LED3 reads back 0x05 while
            // register 0x10 still holds its power-on 0x00, and isDeviceCurrent becomes false.
            chip.keepDeviceCurrentWithCache = false;
            chip.PS_LED3 = 0x05;
            chip.PS_HYST = 0x48;

            Assert.False(chip.isDeviceCurrent);
            Assert.Equal(0x05, chip.PS_LED3);
            Assert.Equal(0x00, Device(0x10));

            // Switching back on pushes the held writes to the device: both the PS_LED3 register
            // and the PS_HYST parameter, which PARAM_QUERY then returns in LastParamRead.
            chip.keepDeviceCurrentWithCache = true;

            Assert.True(chip.isDeviceCurrent);
            Assert.Equal(0x05, Device(0x10));
            chip.PARAM_QUERY(Si114x._PS_HYST);
            Assert.Equal(0x48, chip.LastParamRead);
        }

        [Fact]
        public void ParametersAreSetQueriedAndCombined()
        {
            Si114x chip = Open();

            chip.PS_ADC_GAIN = 0x03;
            chip.PARAM_QUERY(Si114x._PS_ADC_GAIN);
            Assert.Equal(0x03, chip.LastParamRead);

            // PARAM_AND and PARAM_OR combine with the stored parameter. 0x31 AND 0x21 gives 0x21,
            // then OR 0x04 gives 0x25, which shows both in the cached CHLIST and in PARAM_RD.
            chip.PARAM_SET(Si114x._CHLIST, 0x31);
            chip.PARAM_AND(Si114x._CHLIST, 0x21);
            Assert.Equal(0x21, chip.CHLIST);
            chip.PARAM_OR(Si114x._CHLIST, 0x04);
            Assert.Equal(0x25, chip.CHLIST);
            Assert.Equal(0x25, chip.PARAM_RD);
        }

        [Fact]
        public void LiveRegistersAreReadAndWrittenOnTheDevice()
        {
            Si114x chip = Open();

            // Data, key and coefficient registers are read and written on the device. PS2_DATA
            // 0xBEEF is stored as 0xEF at 0x28 and 0xBE at 0x29. The 32-bit ANA_IN_KEY puts 0x01
            // at 0x3B up through 0x04 at 0x3E.
            chip.PS2_DATA = 0xBEEF;
            chip.ANA_IN_KEY = 0x04030201;
            chip.UCOEF1 = 0x7B;
            chip.IRQ_STATUS = 0x21;

            Assert.Equal(0xEF, Device(0x28));
            Assert.Equal(0xBE, Device(0x29));
            Assert.Equal(0xBEEF, chip.PS2_DATA);
            Assert.Equal(0x01, Device(0x3B));
            Assert.Equal(0x04, Device(0x3E));
            Assert.Equal(0x04030201u, chip.ANA_IN_KEY);
            Assert.Equal(0x7B, chip.UCOEF1);
            Assert.Equal(0x21, chip.IRQ_STATUS);
            Assert.Equal(0x00, chip.CHIP_STAT);
        }

        [Fact]
        public void CommandsRunAndResetReloadsTheCache()
        {
            Si114x chip = Open();
            // These settings reach both cache and device. After RESET the cache is reloaded, so
            // they read 0x00 again while the cache still matches the device.
            chip.PS_LED21 = 0x0B;
            chip.CHLIST = 0x01;

            chip.BUSADDR();
            // With one channel bit set in CHLIST, PS_FORCE sets exactly PS1_INT in IRQ_STATUS, and
            // a following NOP leaves RESPONSE at 0x00.
            chip.PS_FORCE();
            Assert.Equal(Si114x.PS1_INT, chip.IRQ_STATUS);
            chip.NOP();
            Assert.Equal(0x00, chip.RESPONSE);

            chip.RESET();

            Assert.Equal(0x00, chip.PS_LED21);
            Assert.Equal(0x00, chip.CHLIST);
            Assert.True(chip.isDeviceCurrent);
        }

        [Fact]
        public void RunningRefusesCommandsUntilTheMatchingPause()
        {
            Si114x chip = Open();

            // While ALS runs autonomously, other commands such as PARAM_QUERY throw. PS_PAUSE
            // cannot end the ALS run; only ALS_PAUSE does, and a second ALS_PAUSE is refused as
            // well.
            chip.ALS_AUTO();

            Assert.Equal("Cannot execute command while running",
                Assert.Throws<IOException>(() => chip.PARAM_QUERY(Si114x._CHLIST)).Message);
            Assert.Equal("Invalid PS_PAUSE Command", Assert.Throws<IOException>(() => chip.PS_PAUSE()).Message);
            chip.ALS_PAUSE();
            chip.PARAM_QUERY(Si114x._CHLIST);
            Assert.Equal("Invalid ALS_PAUSE Command", Assert.Throws<IOException>(() => chip.ALS_PAUSE()).Message);
        }

        [Fact]
        public void ErrorResponseThrowsAndClearsTheChip()
        {
            // A gain of 0x08 makes PS_FORCE fail: the driver throws "Command error", keeps
            // INVALID_SETTING in LastResponse and leaves RESPONSE at 0x00. A gain of 0x07 then
            // lets PS_FORCE run again.
            Si114x chip = Open();
            chip.CHLIST = Si114x.EN_PS1;
            chip.PS_ADC_GAIN = 0x08;

            Assert.Equal("Command error", Assert.Throws<IOException>(() => chip.PS_FORCE()).Message);
            Assert.Equal(Si114x.INVALID_SETTING, chip.LastResponse);
            Assert.Equal(0x00, chip.RESPONSE);

            chip.PS_ADC_GAIN = 0x07;
            chip.PS_FORCE();
        }

        [Fact]
        public void SaveCacheWritesTheTextFormat()
        {
            Si114x chip = Open();
            chip.PS_LED21 = 0x2D;
            chip.CHLIST = 0x21;

            string[] lines = Saved(chip).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(new string[] { "1132h", "#Registers", "4,00h" }, new string[] { lines[0], lines[1], lines[2] });
            Assert.Contains("15,2Dh", lines);
            Assert.Equal("#Parameters", lines[21]);
            Assert.Equal("1,21h", lines[23]);
            Assert.Equal(54, lines.Length);

            // The binary form has the same layout without headings: 2 signature bytes (0x32,
            // 0x11), 19 register bytes and 32 parameter bytes, 53 in total. Register 15 is at 2 +
            // 15 − 4, and parameter 1 is at 2 + 19 + 1.
            MemoryStream binary = new MemoryStream();
            chip.SaveCache(binary, true);
            byte[] bytes = binary.ToArray();
            Assert.Equal(53, bytes.Length);
            Assert.Equal(new byte[] { 0x32, 0x11, 0x00, 0x2D, 0x21 }, new byte[] { bytes[0], bytes[1], bytes[2], bytes[2 + 15 - 4], bytes[2 + 19 + 1] });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SavedConfigurationRestoresIntoAnotherChip(bool binary)
        {
            // A 16-bit register, a register and a parameter saved from handle 1 are restored into
            // the chip on handle 2. In both formats they must reach that device, and both chips
            // must then save identical text.
            Si114x chip = Open();
            chip.ALS_LOW_TH = 0x0102;
            chip.PS_LED3 = 0x0C;
            chip.ALS_VIS_ADC_GAIN = 0x05;
            MemoryStream saved = new MemoryStream();
            chip.SaveCache(saved, binary);

            Si114x other = Open(2);
            other.RestoreCache(new MemoryStream(saved.ToArray()), binary);

            Assert.Equal(0x0102, other.ALS_LOW_TH);
            Assert.Equal(0x0C, Device(0x10, 2));
            other.PARAM_QUERY(Si114x._ALS_VIS_ADC_GAIN);
            Assert.Equal(0x05, other.LastParamRead);
            Assert.Equal(Saved(chip), Saved(other));
        }

        [Theory]
        [InlineData("zz\n", "Invalid configuration file.  The signature line of the file is in an invalid format.")]
        [InlineData("# only a comment\n", "Invalid configuration file.  The signature line of the file is in an invalid format.")]
        [InlineData("1234h\n", "Invalid configuration file.  The signature line of the file does not match any of supported signature")]
        [InlineData("1140h\n", "Incompatible configuration file.  The signature line of the file does not match the UV device type configuration signature")]
        [InlineData("1132h\n#Registers\n4,2Dh,x\n", "Invalid configuration file format at line 3: 4,2Dh,x.  All non-comment lines must be in the format \"nn, mmh\".")]
        [InlineData("1132h\n#Registers\n4,XYh\n", "Invalid configuration file format at line 3: 4,XYh.")]
        [InlineData("1132h\n4,2Dh\n", "Invalid configuration file format at line 2: 4,2Dh. The heading #Registersor #Parametersmust appear before any data in the config file.")]
        [InlineData("1132h\n#Registers\n23,01h\n", "Invalid configuration file.  The specified offset at line 3: 23,01h is greater than the maximum register offset.")]
        [InlineData("1132h\n#Parameters\n32,01h\n", "Invalid configuration file.  The specified offset at line 3: 32,01h is greater than the maximum parameter offset.")]
        [InlineData("# saved\n\n# by hand\n1132h\n#Registers\n4,2Dh,x\n", "Invalid configuration file format at line 6: 4,2Dh,x.  All non-comment lines must be in the format \"nn, mmh\".")]
        public void RestoreCacheRefusesBadFiles(string text, string message)
        {
            // After each refused file, the cache must still hold the earlier PS_LED21 value 0x0B.
            Si114x chip = Open();
            chip.PS_LED21 = 0x0B;

            IOException error = Assert.Throws<IOException>(() => Restore(chip, text));

            Assert.Equal(message, error.Message);
            Assert.Equal(0x0B, chip.PS_LED21);
        }

        [Fact]
        public void RestoreCacheRefusesAUVFileOnANonUVPart()
        {
            // A file saved by the UV SI1145 on handle 1 is refused by an SI1141. In text it is
            // refused by the signature line, and in binary by the two signature bytes alone.
            Si114x nonUV = Open(2, Si114x.PART_SI1141);

            Assert.Equal("Incompatible configuration file.  The signature line of the file does not match the non-UV device type configuration signature",
                Assert.Throws<IOException>(() => Restore(nonUV, Saved(Open()))).Message);
            Assert.Equal("Incompatible configuration file",
                Assert.Throws<IOException>(() => nonUV.RestoreCache(new MemoryStream(new byte[] { 0x32, 0x11 }), true)).Message);
        }

        [Fact]
        public void RestoreCacheWithTheSwitchOffLeavesTheDeviceBehind()
        {
            Si114x chip = Open();
            chip.keepDeviceCurrentWithCache = false;

            // Spaces around fields are accepted, as in " 15, 2Dh". The "3,01h" line raises no
            // error, yet INT_CFG still reads 0x00. With the switch off, only the cache changes and
            // register 0x0F keeps 0x00.
            Restore(chip, "# comment\n1132h\n#Registers\n 15, 2Dh\n3,01h\n#Parameters\n1,21h\n");

            Assert.Equal(0x2D, chip.PS_LED21);
            Assert.Equal(0x21, chip.CHLIST);
            Assert.Equal(0x00, chip.INT_CFG);
            Assert.False(chip.isDeviceCurrent);
            Assert.Equal(0x00, Device(0x0F));
        }

        [Fact]
        public void UpdateCacheReadsTheDeviceAndRestoreDeviceFromCachePushesIt()
        {
            Si114x chip = Open();
            // Writing behind the driver makes the cache stale until UpdateCache reads the device.
            // 0x44 at 0x0F becomes PS_LED21, and 0x55 at 0x16 becomes the high byte of PS3_TH,
            // giving 0x5500.
            PT_i2c_smbus_write_byte_data(1, 0x0F, 0x44);
            PT_i2c_smbus_write_byte_data(1, 0x16, 0x55);

            chip.UpdateCache();

            Assert.Equal(0x44, chip.PS_LED21);
            Assert.Equal(0x5500, chip.PS3_TH);

            chip.keepDeviceCurrentWithCache = false;
            chip.MEAS_RATE = 0x84;
            chip.ADC_OFFSET = 0x70;
            // Pushes the writes held while the switch was off: MEAS_RATE 0x84 reaches register
            // 0x08, and ADC_OFFSET 0x70 survives a second UpdateCache.
            chip.RestoreDeviceFromCache();

            Assert.True(chip.isDeviceCurrent);
            Assert.Equal(0x84, Device(0x08));
            chip.UpdateCache();
            Assert.Equal(0x70, chip.ADC_OFFSET);
        }

        [Fact]
        public void GetSampleReadsStatusAndSixChannels()
        {
            Si114x chip = Open();
            // Each field gets a distinct value, so GetSample must fill every field of the passed
            // IRQ_SAMPLE from its own register.
            chip.IRQ_STATUS = 0x05;
            chip.ALS_VIS_DATA = 0x1234;
            chip.ALS_IR_DATA = 0x0102;
            chip.PS1_DATA = 0x0304;
            chip.PS2_DATA = 0x0506;
            chip.PS3_DATA = 0x0708;
            chip.AUX_DATA = 0xABCD;
            IRQ_SAMPLE sample = new IRQ_SAMPLE();

            chip.GetSample(sample);

            Assert.Equal(new int[] { 0x05, 0x1234, 0x0102, 0x0304, 0x0506, 0x0708, 0xABCD },
                new int[] { sample.IRQ_STATUS, sample.ALS_VIS_DATA, sample.ALS_IR_DATA, sample.PS1_DATA, sample.PS2_DATA, sample.PS3_DATA, sample.AUX_DATA });
        }

        [Fact]
        public void InterruptsHandEachQueuedSampleToTheHandler()
        {
            Si114x chip = Open();
            chip.CHLIST = (byte)(Si114x.EN_PS1 | Si114x.EN_PS3);
            List<int> seen = new List<int>();

            // The handler runs on the driver's thread, hence the lock. PS_FORCE with PS1 and PS3
            // enabled should report PS1_INT|PS3_INT, and ALS_FORCE should report ALS_INT. Each
            // recorded int holds the status above PS3_DATA 0x0102. The loop waits up to 200 × 10
            // ms for both, and the 50 ms after StopInterrupts gives the PSALS_FORCE sample time to
            // show up if it were wrongly handed over.
            chip.StartInterrupts(delegate (IRQ_SAMPLE sample) {
                lock (seen) { seen.Add(sample.IRQ_STATUS << 16 | sample.PS3_DATA); }
            });
            chip.PS3_DATA = 0x0102;
            chip.PS_FORCE();
            chip.ALS_FORCE();
            for (int i = 0; i < 200 && seen.Count < 2; i++)
            {
                Thread.Sleep(10);
            }
            chip.StopInterrupts();
            chip.PSALS_FORCE();
            Thread.Sleep(50);

            Assert.Equal(new int[] { (Si114x.PS1_INT | Si114x.PS3_INT) << 16 | 0x0102, Si114x.ALS_INT << 16 | 0x0102 }, seen);
        }

        [Fact]
        public void StoppingInterruptsWhileTheHandlerRunsDrainsTheQueue()
        {
            Si114x chip = Open();
            chip.CHLIST = Si114x.EN_PS1;
            ManualResetEvent handling = new ManualResetEvent(false);
            int handled = 0;

            // The handler blocks for 100 ms on the first sample, so the next two samples are still
            // queued when StopInterrupts is called. Exactly one handled sample and an empty queue
            // afterwards mean the remaining samples were drained without reaching the handler.
            chip.StartInterrupts(delegate (IRQ_SAMPLE sample) {
                Interlocked.Increment(ref handled);
                handling.Set();
                Thread.Sleep(100);
            });
            chip.PS_FORCE();
            Assert.True(handling.WaitOne(2000));
            chip.PS_FORCE();
            chip.PS_FORCE();
            chip.StopInterrupts();

            // The test host keeps running when a thread throws; a sample left behind shows that
            // the polling thread died.
            Assert.Equal(1, handled);
            Assert.NotEqual(Si114x.NO_ERROR, PT_si114x_irq_queue_pop(1, new IRQ_SAMPLE()));
        }

        [Fact]
        public void OutputShowsEveryWriteUntilStopped()
        {
            Si114x chip = Open();
            List<string> lines = new List<string>();

            // Each write logs its value right-aligned in 8 characters (0xNN or 0xNNNN), then " : "
            // and the name. Parameter offset 0x1B has no name, so it logs "?". A command logs
            // blanks in place of a value. Nothing is logged after StopOutput.
            chip.StartOutput(new Si114x.WrLine(lines.Add));
            chip.PS_LED21 = 0x2D;
            chip.ALS_HI_TH = 0x1234;
            chip.PS_ADC_GAIN = 0x01;
            chip.UpdateParameterCacheValue(0x1B, 0x02);
            chip.NOP();
            chip.StopOutput();
            chip.PS_LED21 = 0x00;

            Assert.Equal(new string[] { "    0x2D : PS_LED21", "  0x1234 : ALS_HI_TH", "    0x01 : PS_ADC_GAIN", "    0x02 : ?", "         : NOP" }, lines);
        }

        [Fact]
        public void ProximityGroupSetsTheProximityRegisters()
        {
            Si114x chip = Open();
            ProximityGroup proximity = new ProximityGroup(chip);

            // LED1 and LED2 share register 0x0F as nibbles, LED2 in the high one, so 0x0B and 0x0F
            // give 0xFB. REC_511_CLK becomes PS_ADC_COUNTER 0x70, GAIN_DIV_4 becomes PS_ADC_GAIN
            // 0x02, and HighSignalRange sets 0x20 in PS_ADC_MISC.
            proximity.MeasurementRate = 0x08;
            proximity.LED1Current = 0x0B;
            proximity.LED2Current = 0x0F;
            proximity.LED3Current = 0x03;
            proximity.Recovery = Si114x.REC_511_CLK;
            proximity.Gain = Si114x.GAIN_DIV_4;
            proximity.HighSignalRange = true;
            proximity.Hysteresis = Si114x.HYST_24_CODES;
            proximity.History = Si114x.HIST_3_SAMP;

            Assert.Equal(0x08, Device(0x0A));
            Assert.Equal(0xFB, Device(0x0F));
            Assert.Equal(0x03, Device(0x10));
            Assert.Equal(new byte[] { 0x0B, 0x0F, 0x03 }, new byte[] { proximity.LED1Current, proximity.LED2Current, proximity.LED3Current });
            Assert.Equal(new byte[] { 0x70, 0x02, 0x20, 0x48, 0x07 }, new byte[] { chip.PS_ADC_COUNTER, chip.PS_ADC_GAIN, chip.PS_ADC_MISC, chip.PS_HYST, chip.PS_HISTORY });
            Assert.True(proximity.HighSignalRange);
        }

        [Fact]
        public void LEDCurrentsAreNibblesOfZeroToFifteen()
        {
            ProximityGroup proximity = new ProximityGroup(Open());

            // Setting one nibble keeps the other: LED2 0x0A, then LED1 0x05, then LED2 0x03 leaves
            // 0x35. Values above 0x0F throw with the LED's name and leave the register as it was.
            proximity.LED2Current = 0x0A;
            proximity.LED1Current = 0x05;
            proximity.LED2Current = 0x03;

            Assert.Equal(0x05, proximity.LED1Current);
            Assert.Equal(0x35, Device(0x0F));
            Assert.Equal("Invalid LED1 current", Assert.Throws<IOException>(() => proximity.LED1Current = 0x10).Message);
            Assert.Equal("Invalid LED2 current", Assert.Throws<IOException>(() => proximity.LED2Current = 0x10).Message);
            Assert.Equal("Invalid LED3 current", Assert.Throws<IOException>(() => proximity.LED3Current = 0x10).Message);
            Assert.Equal(0x35, Device(0x0F));
        }

        [Fact]
        public void RawModeIsTheClearedBitAndOtherBitsAreKept()
        {
            Si114x chip = Open();
            ProximityGroup proximity = new ProximityGroup(chip);
            // 0x20 reads as raw mode because bit 0x04 is clear. Turning raw mode off sets 0x04,
            // giving 0x24. The high-range bit 0x20 is kept until HighSignalRange itself clears it.
            chip.PS_ADC_MISC = 0x20;

            Assert.True(proximity.RawMode);
            proximity.RawMode = false;
            Assert.Equal(0x24, chip.PS_ADC_MISC);
            proximity.HighSignalRange = false;
            proximity.RawMode = true;
            Assert.Equal(0x00, chip.PS_ADC_MISC);
        }

        [Fact]
        public void MeasureForcesWithNoRateAndRunsAutoOtherwise()
        {
            Si114x chip = Open();
            ProximityGroup proximity = new ProximityGroup(chip);
            AmbientLightGroup ambientLight = new AmbientLightGroup(chip);

            // With MEAS_RATE zero, Measure issues the FORCE command. With a nonzero rate it issues
            // AUTO, and while that runs, writing CHLIST throws until Pause.
            proximity.Pause();
            proximity.Measure();
            Assert.Equal(Si114x._PS_FORCE, chip.LastCommand);
            ambientLight.Measure();
            Assert.Equal(Si114x._ALS_FORCE, chip.LastCommand);
            Assert.Equal(Si114x.ALS_INT, chip.IRQ_STATUS);

            chip.MEAS_RATE = Si114x.MEAS_RATE_10MS;
            proximity.Measure();
            Assert.Equal(Si114x._PS_AUTO, chip.LastCommand);
            Assert.Throws<IOException>(() => chip.CHLIST = 0x01);
            proximity.Pause();
            ambientLight.Measure();
            Assert.Equal(Si114x._ALS_AUTO, chip.LastCommand);
            ambientLight.Pause();
            Assert.Equal(Si114x._ALS_PAUSE, chip.LastCommand);
        }

        [Fact]
        public void ChannelsSetTheirOwnEnableBitsAndRegisters()
        {
            Si114x chip = Open();
            ProximityGroup proximity = new ProximityGroup(chip);
            AmbientLightGroup ambientLight = new AmbientLightGroup(chip);

            // Each channel sets and clears only its own CHLIST bit, so the result depends on the
            // last change per channel, not on the order. MUX_SMALL_IR and MUX_LARGE_IR give ADCMUX
            // 0x00 and 0x03. PS3's threshold is split into 0x15 and 0x16, low byte first.
            proximity.PS2.Enabled = true;
            ambientLight.VIS.Enabled = true;
            ambientLight.AUX.Enabled = true;
            Assert.Equal(Si114x.EN_PS2 | Si114x.EN_ALS_VIS | Si114x.EN_AUX, chip.CHLIST);
            proximity.PS1.Enabled = true;
            proximity.PS3.Enabled = true;
            ambientLight.IR.Enabled = true;
            proximity.PS2.Enabled = false;
            ambientLight.VIS.Enabled = false;
            Assert.Equal(Si114x.EN_PS1 | Si114x.EN_PS3 | Si114x.EN_ALS_IR | Si114x.EN_AUX, chip.CHLIST);
            Assert.False(proximity.PS2.Enabled);
            Assert.True(proximity.PS3.Enabled);

            proximity.PS3.Input = Si114x.MUX_SMALL_IR;
            proximity.PS2.Input = Si114x.MUX_LARGE_IR;
            proximity.PS3.Threshold = 0x0A0B;
            proximity.PS1.Data = 0x0C0D;
            ambientLight.VIS.Data = 0x0E0F;
            Assert.Equal(new int[] { 0x00, 0x03, 0x0A0B, 0x0C0D, 0x0E0F },
                new int[] { chip.PS3_ADCMUX, chip.PS2_ADCMUX, Device(0x16) << 8 | Device(0x15), chip.PS1_DATA, chip.ALS_VIS_DATA });
            Assert.Equal(0x0C0D, proximity.PS1.Data);
        }

        [Fact]
        public void VisibleChannelSettingsKeepTheOtherBits()
        {
            Si114x chip = Open();
            Visible visible = new AmbientLightGroup(chip).VIS;
            // The starting bits must survive. Recovery gives 0x70 and GAIN_DIV_8 gives 0x03.
            // HighSignalRange adds 0x20 to misc (0x21), and HighSensitivity adds 0x10 to encoding
            // (0x30). Clearing both restores 0x01 and 0x20.
            chip.ALS_ENCODING = Si114x.ALS_IR_ALIGN;
            chip.ALS_VIS_ADC_MISC = 0x01;

            visible.Recovery = Si114x.REC_511_CLK;
            visible.Gain = Si114x.GAIN_DIV_8;
            visible.HighSignalRange = true;
            visible.HighSensitivity = true;

            Assert.Equal(new byte[] { 0x70, 0x03, 0x21, 0x30 }, new byte[] { chip.ALS_VIS_ADC_COUNTER, chip.ALS_VIS_ADC_GAIN, chip.ALS_VIS_ADC_MISC, chip.ALS_ENCODING });
            visible.HighSensitivity = false;
            visible.HighSignalRange = false;
            Assert.Equal(new byte[] { 0x01, 0x20 }, new byte[] { chip.ALS_VIS_ADC_MISC, chip.ALS_ENCODING });
        }

        [Fact]
        public void AmbientLightGroupSetsTheAmbientLightRegisters()
        {
            Si114x chip = Open();
            AmbientLightGroup ambientLight = new AmbientLightGroup(chip);

            // MeasurementRate goes to register 0x09. The thresholds go to 0x0B–0x0E, low byte
            // first. HIST_8_SAMP gives ALS_HISTORY 0xFF.
            ambientLight.MeasurementRate = 0x08;
            ambientLight.LowThreshold = 0x0102;
            ambientLight.HighThreshold = 0xF00F;
            ambientLight.Hysteresis = Si114x.HYST_24_CODES;
            ambientLight.History = Si114x.HIST_8_SAMP;

            Assert.Equal(0x08, Device(0x09));
            Assert.Equal(new byte[] { 0x02, 0x01, 0x0F, 0xF0 }, new byte[] { Device(0x0B), Device(0x0C), Device(0x0D), Device(0x0E) });
            Assert.Equal(new byte[] { 0x48, 0xFF }, new byte[] { chip.ALS_HYST, chip.ALS_HISTORY });
            Assert.Equal(0xF00F, ambientLight.HighThreshold);
        }

        [Fact]
        public void InterruptModeSetsItsBitsAndRefusesTwo()
        {
            Si114x chip = Open();
            AmbientLightGroup ambientLight = new AmbientLightGroup(chip);
            // ALS_IM_VIS_ENTER adds 0x03 to IRQ_ENABLE beside PS1_IE and 0x04 to IRQ_MODE1 beside
            // 0xF0. ALS_IM_VIS_EVERY keeps only 0x01 and clears the added mode bits. The values
            // 0x02 and 0x08 throw and leave IRQ_MODE1 at 0xF0.
            chip.IRQ_ENABLE = Si114x.PS1_IE;
            chip.IRQ_MODE1 = 0xF0;

            ambientLight.InterruptMode = Si114x.ALS_IM_VIS_ENTER;
            Assert.Equal(Si114x.PS1_IE | 0x03, Device(0x04));
            Assert.Equal(0xF4, Device(0x05));
            Assert.Equal(Si114x.ALS_IM_VIS_ENTER, ambientLight.InterruptMode);

            ambientLight.InterruptMode = Si114x.ALS_IM_VIS_EVERY;
            Assert.Equal(Si114x.PS1_IE | 0x01, chip.IRQ_ENABLE);
            Assert.Equal(0xF0, chip.IRQ_MODE1);

            Assert.Equal("Invalid ALS Interrupt Mode value", Assert.Throws<IOException>(() => ambientLight.InterruptMode = 0x02).Message);
            Assert.Throws<IOException>(() => ambientLight.InterruptMode = 0x08);
            Assert.Equal(0xF0, chip.IRQ_MODE1);
        }
    }
}
