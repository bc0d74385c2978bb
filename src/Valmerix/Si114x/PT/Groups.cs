/*
 * Wraps one shared Si114x object in groups shaped around the sensor's channels: a proximity group
 * with three Proximity channels, and an ambient-light group with visible, infrared and auxiliary
 * channels. Every property reads and writes through the Si114x passed to each constructor, so all
 * groups and channels built on one chip see and change the same cached registers and parameters.
 * Several settings are bit fields in a shared byte, such as CHLIST, PS_LED21, PS_ADC_MISC or
 * ALS_ENCODING; their setters mask and merge so the other bits survive. Measure and Pause choose
 * between forced and autonomous commands from the chip's MEAS_RATE. IRQ_SAMPLE is the record that
 * the chip's GetSample and the native queue pop fill.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;


namespace Valmerix.Si114x.PT {

    /// <summary>
    /// Holds the three proximity channels, numbered 1 to 3, plus the settings they share: rate, LED
    /// currents, ADC counter and gain, misc bits, hysteresis and history.
    /// </summary>
    public class ProximityGroup {
        Si114x Chip;

        public Proximity PS1;
        public Proximity PS2;
        public Proximity PS3;
        
        // group constructor
        public ProximityGroup (Si114x Chip) {
            this.Chip = Chip;

            // The channel number selects both the CHLIST bit and the per-channel registers inside
            // Proximity.
            PS1 = new Proximity (Chip, 1);
            PS2 = new Proximity (Chip, 2);
            PS3 = new Proximity (Chip, 3);
        }

        public byte MeasurementRate {
            get { return Chip.PS_RATE; }
            set { Chip.PS_RATE = value; }
        }

        /// <summary>
        /// With MEAS_RATE at 0 there is no autonomous cycle, so a one-shot PS_FORCE is sent. Any
        /// other rate starts PS_AUTO, after which the chip object refuses further commands until a
        /// pause, so Measure cannot be repeated without calling Pause in between.
        /// </summary>
        public void Measure() {

            if (Chip.MEAS_RATE == 0) {
                Chip.PS_FORCE();
            } else {
                Chip.PS_AUTO();
            }
        }
        public void Pause() {
            // A forced measurement has nothing to pause, so the command is sent only when a rate
            // is set. Si114x.PS_PAUSE still throws unless the last command sent was PS_AUTO.
            if (Chip.MEAS_RATE > 0) {
                Chip.PS_PAUSE();
            }
        }

        public byte LED1Current {
            // LED1 is the low nibble of PS_LED21 and LED2 the high nibble; PS_LED21 0x3A gives
            // LED1 0x0A and LED2 0x03.
            get { return (byte)(Chip.PS_LED21 & 0x0F); }
            set {
                // Values above 0x0F would spill into the other LED's nibble, so they throw before
                // anything is written.
                if (value > 0x0F) {
                    throw new IOException("Invalid LED1 current");
                }
                // Keeps LED2's nibble: with PS_LED21 0x3A and value 5, (0x3A & 0xF0) | 5 = 0x35.
                Chip.PS_LED21 = (byte)((Chip.PS_LED21 & 0xF0) | value); }
        }
        public byte LED2Current {
            get { return (byte)(Chip.PS_LED21 >> 4); }
            set {
                if (value > 0x0F) {
                    throw new IOException("Invalid LED2 current");
                }
                // With PS_LED21 0x3A and value 7, (0x3A & 0x0F) | 0x70 = 0x7A.
                Chip.PS_LED21 = (byte)((Chip.PS_LED21 & 0x0F) | (value << 4)); }
        }
        public byte LED3Current {
            // LED3 has a register of its own, so the whole byte is read and written, but the same
            // 0 to 15 range is enforced.
            get { return Chip.PS_LED3; }
            set {
                if (value > 0x0F) {
                    throw new IOException("Invalid LED3 current");
                }
                Chip.PS_LED3 = value; }
        }
        public byte Recovery {
            // The raw PS_ADC_COUNTER byte is passed through unshifted, so callers supply the
            // encoded field, such as the REC_ constants.
            get { return Chip.PS_ADC_COUNTER; }
            set { Chip.PS_ADC_COUNTER = value; }
        }
        public byte Gain {
            get { return Chip.PS_ADC_GAIN; }
            set { Chip.PS_ADC_GAIN = value; }
        }
        public bool HighSignalRange {
            get { return ((Chip.PS_ADC_MISC & Si114x.RANGE_HIGH) != 0); }
            set {
                // Sets or clears only RANGE_HIGH; RawMode edits another bit of the same
                // PS_ADC_MISC byte.
                if (value == true) {
                    Chip.PS_ADC_MISC = (byte)(Chip.PS_ADC_MISC | Si114x.RANGE_HIGH);
                } else {
                    Chip.PS_ADC_MISC = (byte)(Chip.PS_ADC_MISC & ~Si114x.RANGE_HIGH);
                }
            }
        }
        public bool RawMode {
            // The register bit is inverted here: a cleared PS_MODE_NORM bit means raw mode.
            get { return ((Chip.PS_ADC_MISC & Si114x.PS_MODE_NORM) == 0); }
            set {
                if (value == true) {
                    // Clearing PS_MODE_NORM selects raw mode: from 0x24 (normal mode plus high
                    // range), raw mode gives 0x20.
                    Chip.PS_ADC_MISC = (byte)(Chip.PS_ADC_MISC & ~Si114x.PS_MODE_NORM);
                } else {
                    Chip.PS_ADC_MISC = (byte)(Chip.PS_ADC_MISC | Si114x.PS_MODE_NORM);
                }
            }
        }
        public byte Hysteresis {
            get { return Chip.PS_HYST; }
            set { Chip.PS_HYST = value; }
        }
        public byte History {
            get { return Chip.PS_HISTORY; }
            set { Chip.PS_HISTORY = value; }
        }
    }

    /// <summary>
    /// Holds the visible, infrared and auxiliary channels plus the ALS-wide rate, interrupt,
    /// threshold, hysteresis and history settings.
    /// </summary>
    public class AmbientLightGroup {
        Si114x Chip;

        public Visible VIS;
        public Infrared IR;
        public Auxiliary AUX;

        // group constructor
        public AmbientLightGroup(Si114x Chip) {
            this.Chip = Chip;

            VIS = new Visible (Chip);
            IR  = new Infrared (Chip);
            AUX = new Auxiliary(Chip);
        }

        public byte MeasurementRate {
            get { return Chip.ALS_RATE; }
            set { Chip.ALS_RATE = value; }
        }
        public void Measure() {
            // Makes the same forced-versus-autonomous choice as the proximity group, using
            // ALS_FORCE and ALS_AUTO.
            if (Chip.MEAS_RATE == 0) {
                Chip.ALS_FORCE();
            } else {
                Chip.ALS_AUTO();
            }
        }
        public void Pause() {
            // Si114x.ALS_PAUSE throws unless the last command was ALS_AUTO, so a pause following
            // another group's command fails.
            if (Chip.MEAS_RATE > 0) {
                Chip.ALS_PAUSE();
            }
        }
        
        /// <summary>
        /// The mode is the low three bits of IRQ_MODE1, which accept 0, 1 and 3 to 7.
        /// </summary>
        public byte InterruptMode {
            get { return (byte)(Chip.IRQ_MODE1 & (0x07)); }
            set {
                // value of 2 is invalid for register
                if ((value == 0x02) || (value > 0x07)) {
                    // Thrown before any register is touched, so 2 or 8 leave IRQ_ENABLE and
                    // IRQ_MODE1 unchanged.
                    throw new IOException("Invalid ALS Interrupt Mode value");
                }

                // top 6 bits of Chip.IRQ_ENABLE are don't care, and should always be zero
                byte IRQ_Enable;
                // Mode 0 enables only bit 0 of IRQ_ENABLE; any other mode sets bits 0 and 1, so
                // mode 4 writes 0x03 into those bits.
                if (value == 0x00) {
                    IRQ_Enable = 0x01;
                } else {
                    IRQ_Enable = 0x03;
                }
                // Only the two low bits change, so the PS and command interrupt enables in bits 2
                // to 5 keep their state. IRQ_ENABLE is written before IRQ_MODE1.
                Chip.IRQ_ENABLE = (byte)((Chip.IRQ_ENABLE & ~0x03) | IRQ_Enable);
                
                // IRQ_MODE1 0x38 with mode 5 becomes 0x3D; bits 3 and up are kept.
                Chip.IRQ_MODE1 = (byte)((Chip.IRQ_MODE1 & ~0x07) | value);
            }
        }

        /// <summary>
        /// The chip splits these 16-bit thresholds across two cached registers, low byte first.
        /// </summary>
        public UInt16 LowThreshold {
            get { return Chip.ALS_LOW_TH; }
            set { Chip.ALS_LOW_TH = value; }
        }

        public UInt16 HighThreshold {
            get { return Chip.ALS_HI_TH; }
            set { Chip.ALS_HI_TH = value; }
        }

        public byte Hysteresis {
            get { return Chip.ALS_HYST; }
            set { Chip.ALS_HYST = value; }
        }

        public byte History {
            get { return Chip.ALS_HISTORY; }
            set { Chip.ALS_HISTORY = value; }
        }
    }

    /// <summary>
    /// One interrupt sample: IRQ_STATUS and the six data channels, in the order the bus library
    /// fills them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class IRQ_SAMPLE {
        /// <summary>
        /// Field order and types must match the block the device returns: a status byte, then six
        /// 16-bit values. GetSample reads 13 bytes starting at IRQ_STATUS.
        /// </summary>
        public byte IRQ_STATUS;
        /// <summary>
        /// Each value is built low byte first: bytes 0x34 then 0x12 give 0x1234.
        /// </summary>
        public UInt16 ALS_VIS_DATA;
        public UInt16 ALS_IR_DATA;
        public UInt16 PS1_DATA;
        public UInt16 PS2_DATA;
        public UInt16 PS3_DATA;
        public UInt16 AUX_DATA;
    }

    /// <summary>
    /// One proximity channel. Numbers 1 and 2 select the PS1 and PS2 registers, and every other
    /// number falls through to PS3.
    /// </summary>
    public class Proximity {
        Si114x Chip;
        int channel;

        // group constructor
        public Proximity(Si114x Chip, int channel) {
            this.Chip = Chip;
            this.channel = channel;
        }

        public Boolean Enabled {
            // Channels 1, 2 and 3 are the CHLIST bits EN_PS1, EN_PS2 and EN_PS3. The other
            // channel bits are left unchanged.
            get { return ((Chip.CHLIST & (1 << (channel - 1))) != 0); }
            set {
                if (value == true) {
                    // For channel 2, 1 << 1 = 0x02, the EN_PS2 bit; CHLIST 0x31 becomes 0x33.
                    Chip.CHLIST = (byte)(Chip.CHLIST | (1 << (channel - 1)));
                } else {
                    Chip.CHLIST = (byte)(Chip.CHLIST & ~(1 << (channel - 1)));
                }
            }
        }

        public byte Input {
            get {
                if (channel == 1) {
                    return Chip.PS1_ADCMUX;
                } else if (channel == 2) {
                    return Chip.PS2_ADCMUX;
                }
                return Chip.PS3_ADCMUX;
            }
            set {
                if (channel == 1) {
                    Chip.PS1_ADCMUX = value;
                } else if (channel == 2) {
                    Chip.PS2_ADCMUX = value;
                } else {
                    Chip.PS3_ADCMUX = value;
                }
            }
        }

        /// <summary>
        /// Unlike the cached settings, each get reads the two data bytes live from the device, and
        /// each set writes them straight to it.
        /// </summary>
        public UInt16 Data {
            get {
                if (channel == 1) {
                    return Chip.PS1_DATA;
                } else if (channel == 2) {
                    return Chip.PS2_DATA;
                }
                return Chip.PS3_DATA;
            }
            set {
                if (channel == 1) {
                    Chip.PS1_DATA = value;
                } else if (channel == 2) {
                    Chip.PS2_DATA = value;
                } else {
                    Chip.PS3_DATA = value;
                }
            }
        }

        /// <summary>
        /// Thresholds go through the chip's cached 16-bit registers, so a write reaches the device
        /// only when the value differs from the cache and the chip keeps the device current.
        /// </summary>
        public UInt16 Threshold {
            get {
                if (channel == 1) {
                    return Chip.PS1_TH;
                } else if (channel == 2) {
                    return Chip.PS2_TH;
                }
                return Chip.PS3_TH;
            }
            set {
                if (channel == 1) {
                    Chip.PS1_TH = value;
                } else if (channel == 2) {
                    Chip.PS2_TH = value;
                } else {
                    Chip.PS3_TH = value;
                }
            }
        }
    }

    /// <summary>
    /// Visible channel: its CHLIST bit, its ADC counter, gain and misc parameters, and
    /// ALS_VIS_ALIGN in ALS_ENCODING.
    /// </summary>
    public class Visible {
        Si114x Chip;

        // group constructor
        public Visible(Si114x Chip) {
            this.Chip = Chip;
        }

        public Boolean Enabled {
            get { return ((Chip.CHLIST & Si114x.EN_ALS_VIS) != 0); }
            set {
                if (value == true) {
                    Chip.CHLIST = (byte)(Chip.CHLIST | Si114x.EN_ALS_VIS);
                } else {
                    Chip.CHLIST = (byte)(Chip.CHLIST & ~Si114x.EN_ALS_VIS);
                }
            }
        }

        public UInt16 Data {
            get { return Chip.ALS_VIS_DATA; }
            set { Chip.ALS_VIS_DATA = value; }
        }

        public byte Recovery {
            get { return Chip.ALS_VIS_ADC_COUNTER; }
            set { Chip.ALS_VIS_ADC_COUNTER = value; }
        }

        public byte Gain {
            get { return Chip.ALS_VIS_ADC_GAIN; }
            set { Chip.ALS_VIS_ADC_GAIN = value; }
        }

        public Boolean HighSignalRange {
            get { return ((Chip.ALS_VIS_ADC_MISC & Si114x.RANGE_HIGH) != 0); }
            set {
                if (value == true) {
                    Chip.ALS_VIS_ADC_MISC = (byte)(Chip.ALS_VIS_ADC_MISC | Si114x.RANGE_HIGH);
                } else {
                    Chip.ALS_VIS_ADC_MISC = (byte)(Chip.ALS_VIS_ADC_MISC & ~Si114x.RANGE_HIGH);
                }
            }
        }

        public Boolean HighSensitivity {
            // ALS_ENCODING is shared with Infrared.HighSensitivity: ALS_VIS_ALIGN is bit 4 and
            // ALS_IR_ALIGN is bit 5, and each setter keeps the other bit.
            get { return ((Chip.ALS_ENCODING & Si114x.ALS_VIS_ALIGN) != 0); }
            set {
                if (value == true) {
                    Chip.ALS_ENCODING = (byte)(Chip.ALS_ENCODING | Si114x.ALS_VIS_ALIGN);
                } else {
                    Chip.ALS_ENCODING = (byte)(Chip.ALS_ENCODING & ~Si114x.ALS_VIS_ALIGN);
                }
            }
        }
    }

    /// <summary>
    /// Infrared channel: like Visible, but with its own input mux and its own counter, gain and
    /// misc parameters.
    /// </summary>
    public class Infrared {
        Si114x Chip;

        // group constructor
        public Infrared(Si114x Chip) {
            this.Chip = Chip;
        }

        public Boolean Enabled {
            // The other channel bits of CHLIST are left unchanged.
            get { return ((Chip.CHLIST & Si114x.EN_ALS_IR) != 0); }
            set {
                if (value == true) {
                    Chip.CHLIST = (byte)(Chip.CHLIST | Si114x.EN_ALS_IR);
                } else {
                    Chip.CHLIST = (byte)(Chip.CHLIST & ~Si114x.EN_ALS_IR);
                }
            }
        }

        /// <summary>
        /// The ALS_IR_ADCMUX parameter byte is written as given, such as one of the chip's MUX_
        /// constants.
        /// </summary>
        public byte Input {
            get { return Chip.ALS_IR_ADCMUX; }
            set { Chip.ALS_IR_ADCMUX = value; }
        }

        public UInt16 Data {
            get { return Chip.ALS_IR_DATA; }
            set { Chip.ALS_IR_DATA = value; }
        }

        public byte Recovery {
            get { return Chip.ALS_IR_ADC_COUNTER; }
            set { Chip.ALS_IR_ADC_COUNTER = value; }
        }

        public byte Gain {
            get { return Chip.ALS_IR_ADC_GAIN; }
            set { Chip.ALS_IR_ADC_GAIN = value; }
        }

        public Boolean HighSignalRange {
            get { return ((Chip.ALS_IR_ADC_MISC & Si114x.RANGE_HIGH) != 0); }
            set {
                if (value == true) {
                    Chip.ALS_IR_ADC_MISC = (byte)(Chip.ALS_IR_ADC_MISC | Si114x.RANGE_HIGH);
                } else {
                    Chip.ALS_IR_ADC_MISC = (byte)(Chip.ALS_IR_ADC_MISC & ~Si114x.RANGE_HIGH);
                }
            }
        }

        public Boolean HighSensitivity {
            get { return ((Chip.ALS_ENCODING & Si114x.ALS_IR_ALIGN) != 0); }
            set {
                if (value == true) {
                    Chip.ALS_ENCODING = (byte)(Chip.ALS_ENCODING | Si114x.ALS_IR_ALIGN);
                } else {
                    Chip.ALS_ENCODING = (byte)(Chip.ALS_ENCODING & ~Si114x.ALS_IR_ALIGN);
                }
            }
        }
    }

    /// <summary>
    /// The auxiliary channel has only an enable bit, an input mux and a data value, with no counter
    /// or gain of its own.
    /// </summary>
    public class Auxiliary {
        Si114x Chip;

        // group constructor
        public Auxiliary(Si114x Chip) {
            this.Chip = Chip;
        }

        public Boolean Enabled {
            get { return ((Chip.CHLIST & Si114x.EN_AUX) != 0); }
            set {
                if (value == true) {
                    Chip.CHLIST = (byte)(Chip.CHLIST | Si114x.EN_AUX);
                } else {
                    Chip.CHLIST = (byte)(Chip.CHLIST & ~Si114x.EN_AUX);
                }
            }
        }

        public byte Input {
            get { return Chip.AUX_ADCMUX; }
            set { Chip.AUX_ADCMUX = value; }
        }

        public UInt16 Data {
            // The chip reads AUX data from the same address that its UVINDEX property uses.
            get { return Chip.AUX_DATA; }
            set { Chip.AUX_DATA = value; }
        }
    }
}
