using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;

namespace Valmerix.Si114x.PT
{
    /// <summary>
    /// Si114x Class. Associates with a Si1141, Si1142, Si1143, Si1145, Si1146, or Si1147 device.  Bus communication over SMBus.
    /// </summary>
    public class Si114x {
        #region Register and Field Constants

        /// <summary>
        /// Indicates that device is a Si1132
        /// </summary>
        public const byte PART_SI1132 = 50;
        /// <summary>
        /// Indicates that device is a Si1141
        /// </summary>
        public const byte PART_SI1141 = 65;
        /// <summary>
        /// Indicates that device is a Si1142
        /// </summary>
        public const byte PART_SI1142 = 66;
        /// <summary>
        /// Indicates that device is a Si1143
        /// </summary>
        public const byte PART_SI1143 = 67;
        /// <summary>
        /// Indicates that device is a Si1145
        /// </summary>
        public const byte PART_SI1145 = 69;
        /// <summary>
        /// Indicates that device is a Si1146
        /// </summary>
        public const byte PART_SI1146 = 70;
        /// <summary>
        /// Indicates that device is a Si1147
        /// </summary>
        public const byte PART_SI1147 = 71;

        /// <summary>
        /// Sequencer revision A01
        /// </summary>
        public const byte SEQ_A01 = 0x01;
        /// <summary>
        /// Sequencer revision A02
        /// </summary>
        public const byte SEQ_A02 = 0x02;
        /// <summary>
        /// Sequencer revision A03
        /// </summary>
        public const byte SEQ_A03 = 0x03;
        /// <summary>
        /// Sequencer revision A10
        /// </summary>
        public const byte SEQ_A10 = 0x08;
        /// <summary>
        /// Sequencer revision A11
        /// </summary>
        public const byte SEQ_A11 = 0x09;


        /// <summary>
        /// The int cfg output enable bit
        /// </summary>
        public const byte INT_OE = ( 1 << 0 );
        /// <summary>
        /// Sets the operating mode of the interrupt pin
        /// </summary>
        public const byte INT_MODE = ( 1 << 1 );

        /// <summary>
        /// ALS interrupt enable bit
        /// </summary>
        public const byte ALS_IE = ( 1 << 0 );
        /// <summary>
        /// Value written to irq_enable register during als threshold measurement
        /// </summary>
        public const byte ALS_IE_EXIT = ( 1 << 0 );
        /// <summary>
        /// Value written to irq_enable register during als threshold search
        /// </summary>
        public const byte ALS_IE_ENTER = ( 1 << 1 );
        /// <summary>
        /// PS1 Interrupt Enable Bit
        /// </summary>
        public const byte PS1_IE = ( 1 << 2 );
        /// <summary>
        /// PS2 Interrupt Enable Bit
        /// </summary>
        public const byte PS2_IE = ( 1 << 3 );
        /// <summary>
        /// PS3 Interrupt Enable BIt
        /// </summary>
        public const byte PS3_IE = ( 1 << 4 );
        /// <summary>
        /// Command interrupt enable bit
        /// </summary>
        public const byte CMD_IE = ( 1 << 5 );

        /// <summary>
        /// PS measurement interrupt mode is set to every sample
        /// </summary>
        public const byte PS_IM_EVERY_SAMPLE = 0;
        /// <summary>
        /// PS measurement interrupt mode is set to cross threshold
        /// </summary>
        public const byte PS_IM_CROSS_THRESH = 1;
        /// <summary>
        /// PS measurement interrupt mode is set to above threshold
        /// </summary>
        public const byte PS_IM_ABOVE_THRESH = 3;

        /// <summary>
        /// ALS measurement interrupt mode is set to every sample
        /// </summary>
        public const byte ALS_IM_VIS_EVERY = 0;
        /// <summary>
        /// ALS measurement interrupt mode is set to cross threshold measurement mode
        /// </summary>
        public const byte ALS_IM_VIS_EXIT = 1;
        /// <summary>
        /// ALS measurement interrupt mode is set to cross threshold search mode
        /// </summary>
        public const byte ALS_IM_VIS_ENTER = 4;
        /// <summary>
        /// ALS measurement interrupt mode is set to both crossing thresh hold search and measurement mode
        /// </summary>
        public const byte ALS_IM_VIS_ENEX = 5;
        /// <summary>
        /// ALS measurement interrupt mode is set to above threshold exit 
        /// </summary>
        public const byte ALS_IM_IR_EXIT = 3;
        /// <summary>
        /// ALS measurement interrupt mode is set to above threshold enter
        /// </summary>
        public const byte ALS_IM_IR_ENTER = 6;
        /// <summary>
        /// ALS measurement interrupt mode is set to above threshold enter and exit
        /// </summary>
        public const byte ALS_IM_IR_ENEX = 7;

        /// <summary>
        /// Command interrupt mode is set to every command
        /// </summary>
        public const byte CMD_IM_EVERY_CMD = 0;
        /// <summary>
        /// Command interrupt mode is set to measurement error only
        /// </summary>
        public const byte CMD_IM_ERROR_CMD = 1;

        /// <summary>
        /// The reset key
        /// </summary>
        public const byte KEY = 0x17;

        /// <summary>
        /// Setting the measurement rate register to this value causes all measurement soubsystem of respective device activity
        /// </summary>
        public const byte MEAS_RATE_OFF = 0;
        /// <summary>
        /// 10 ms autonomous conversion period
        /// </summary>
        public const byte MEAS_RATE_10MS = 0x84;
        /// <summary>
        /// 20 ms autonomous conversion period
        /// </summary>
        public const byte MEAS_RATE_20MS = 0x94;
        /// <summary>
        /// 100 ms autonomous conversion period
        /// </summary>
        public const byte MEAS_RATE_100MS = 0xB9;
        /// <summary>
        /// 496 ms autonomous conversion period
        /// </summary>
        public const byte MEAS_RATE_496MS = 0xDF;
        /// <summary>
        /// 2 sec autonomous conversion period
        /// </summary>
        public const byte MEAS_RATE_1984MS = 0xFF;

        /// <summary>
        /// Setting the rate register to this value triggers a measurement for every individual auto mode measurement cycle
        /// </summary>
        public const byte MEAS_RATE_X_1 = 8;
        /// <summary>
        /// Setting the rate register to this value triggers a measurement for every ten individual auto mode measurement cycle
        /// </summary>
        public const byte MEAS_RATE_X_10 = 50;
        /// <summary>
        /// Setting the rate register to this value triggers a measurement for every ten hundred auto mode measurement cycle
        /// </summary>
        public const byte MEAS_RATE_X_100 = 105;

        /// <summary>
        /// No error. The device is operating normally
        /// </summary>
        public const byte NO_ERROR = 0;
        /// <summary>
        /// Error. The device is not operating normally. See the User’s Guide. Cycling power is required to restart properly
        /// </summary>
        public const byte ERROR = 0x80;
        /// <summary>
        /// The parameter setting for one of the channel is invalid
        /// </summary>
        public const byte INVALID_SETTING = 0x80;
        /// <summary>
        /// PS1 measurements have resulted in an ADC overflow condition. Lower the measurement signal or reduce the ADC
        /// </summary>
        public const byte PS1_ADC_OVERFLOW = 0x88;
        /// <summary>
        /// PS2 measurements have resulted in an ADC overflow condition. Lower the measurement signal or reduce the ADC
        /// </summary>
        public const byte PS2_ADC_OVERFLOW = 0x89;
        /// <summary>
        /// PS3 measurements have resulted in an ADC overflow condition. Lower the measurement signal or reduce the ADC
        /// </summary>
        public const byte PS3_ADC_OVERFLOW = 0x8A;
        /// <summary>
        /// ALS_VIS measurements have resulted in an ADC overflow condition. Lower the measurement signal or reduce the ADC
        /// </summary>
        public const byte ALS_VIS_ADC_OVERFLOW = 0x8C;
        /// <summary>
        /// ALS_IR measurements have resulted in an ADC overflow condition. Lower the measurement signal or reduce the ADC
        /// </summary>
        public const byte ALS_IR_ADC_OVERFLOW = 0x8D;
        /// <summary>
        /// AUX measurements have resulted in an ADC overflow condition. Lower the measurement signal or reduce the ADC
        /// </summary>
        public const byte AUX_ADC_OVERFLOW = 0x8E;

        /// <summary>
        /// ALS_INT interrupt bit
        /// </summary>
        public const byte ALS_INT = ( 1 << 0 );
        /// <summary>
        /// ALS_INT bit for exit
        /// </summary>
        public const byte ALS_INT_EXIT = ( 1 << 0 );
        /// <summary>
        /// ALS_INT bit for enter
        /// </summary>
        public const byte ALS_INT_ENTER = ( 1 << 1 );
        /// <summary>
        /// PS1_INT interrupt bit
        /// </summary>
        public const byte PS1_INT = ( 1 << 2 );
        /// <summary>
        /// PS2_INT interrupt bit
        /// </summary>
        public const byte PS2_INT = ( 1 << 3 );
        /// <summary>
        /// PS3_INT interrupt bit
        /// </summary>
        public const byte PS3_INT = ( 1 << 4 );
        /// <summary>
        /// CMD_INT interrupt bit
        /// </summary>
        public const byte CMD_INT = ( 1 << 5 );

        /// <summary>
        /// Va bit for CHIP_STAT register.  When the device is asleep (no ALS_FORCE, PS_FORCE, PSALS_FORCE, ALS_AUTO, PS_AUTO, PSALS_AUTO command bits received).
        /// Clears on read.
        /// </summary>
        public const byte SLEEP = ( 1 << 0 );
        /// <summary>
        /// Va bit for CHIP_STAT register.  When the device has paused automatic measurements.
        /// Clears on read.
        /// </summary>
        public const byte SUSPEND = ( 1 << 1 );
        /// <summary>
        /// Va bit for CHIP_STAT register.  When the device is running (ALS_FORCE, PS_FORCE, PSALS_FORCE,
        /// ALS_AUTO, PS_AUTO, PSALS_AUTO command bits received, but PAUSE command bit not received)
        /// Clears on read.
        /// </summary>
        public const byte RUNNING = ( 1 << 2 );

        /// <summary>
        /// PS1 sensing enable bit
        /// </summary>
        public const byte EN_PS1 = ( 1 << 0 );
        /// <summary>
        /// PS2 sensing enable bit
        /// </summary>
        public const byte EN_PS2 = ( 1 << 1 );
        /// <summary>
        /// PS3 sensing enable bit
        /// </summary>
        public const byte EN_PS3 = ( 1 << 2 );
        /// <summary>
        /// ALS_VIS sensing enable bit
        /// </summary>
        public const byte EN_ALS_VIS = ( 1 << 4 );
        /// <summary>
        /// ALS_IR sensing enable bit
        /// </summary>
        public const byte EN_ALS_IR = ( 1 << 5 );
        /// <summary>
        /// AUX sensing enable bit
        /// </summary>
        public const byte EN_AUX = ( 1 << 6 );
        /// <summary>
        /// UV enable bit. When set, UV Index is calculated from the ALS_UVvis - ALS_IR counts
        /// </summary>
        public const byte EN_UV = ( 1 << 7 );

        /// <summary>
        /// LED1 driver enable bit
        /// </summary>
        public const byte EN_LED1 = ( 1 << 0 );
        /// <summary>
        /// LED2 driver enable bit
        /// </summary>
        public const byte EN_LED2 = ( 1 << 1 );
        /// <summary>
        /// LED3 driver enable bit
        /// </summary>
        public const byte EN_LED3 = ( 1 << 2 );

        /// <summary>
        /// Align PS1 decimation filter to the end of the measurement rate arrangement when the value is set
        /// </summary>
        public const byte PS1_ALIGN = ( 1 << 4 );
        /// <summary>
        /// Align PS2 decimation filter to the end of the measurement rate arrangement when the value is set
        /// </summary>
        public const byte PS2_ALIGN = ( 1 << 5 );
        /// <summary>
        /// Align PS3 decimation filter to the end of the measurement rate arrangement when the value is set
        /// </summary>
        public const byte PS3_ALIGN = ( 1 << 6 );
        /// <summary>
        /// Align ALS_VIS decimation filter to the end of the measurement rate arrangement when the value is set
        /// </summary>
        public const byte ALS_VIS_ALIGN = ( 1 << 4 );
        /// <summary>
        /// Align ALS_IR decimation filter to the end of the measurement rate arrangement when the value is set
        /// </summary>
        public const byte ALS_IR_ALIGN = ( 1 << 5 );

        /// <summary>
        /// Multiplexer Constant for IR photodiode with chip offset of approximately 768 lux
        /// </summary>
        public const byte MUX_SMALL_IR = 0x00;
        /// <summary>
        /// Multiplexer Constant for visible light photodiode
        /// </summary>
        public const byte MUX_VISIBLE = 0x02;
        /// <summary>
        /// Multiplexer Constant for IR photodiode with chip offset approximately 24640 lux
        /// </summary>
        public const byte MUX_LARGE_IR = 0x03;
        /// <summary>
        /// Multiplexer Constant for very quite measurement photo diode.  (measurement with photo diode off)
        /// </summary>
        public const byte MUX_REF = 0x06;
        /// <summary>
        /// Multiplexer Constant for analog signal ground
        /// </summary>
        public const byte MUX_GND = 0x25;
        /// <summary>
        /// Multiplexer Constant for Die temerpature sensor
        /// </summary>
        public const byte MUX_TEMP = 0x65;
        /// <summary>
        /// Multiplexer Constant for supply voltage measurements
        /// </summary>
        public const byte MUX_VDD = 0x75;


        /// <summary>
        /// All LED clocks used for measurement
        /// </summary>
        public const byte REC_1_CLK = ( 0x0 << 4 );
        /// <summary>
        /// Use 2^3 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_7_CLK = ( 0x1 << 4 );
        /// <summary>
        /// Use 2^4 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_15_CLK = ( 0x2 << 4 );
        /// <summary>
        /// Use 2^5 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_31_CLK = ( 0x3 << 4 );
        /// <summary>
        /// Use 2^6 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_63_CLK = ( 0x4 << 4 );
        /// <summary>
        /// Use 2^7 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_127_CLK = ( 0x5 << 4 );
        /// <summary>
        /// Use 2^8 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_255_CLK = ( 0x6 << 4 );
        /// <summary>
        /// Use 2^9 - 1 LED clocks for measurement
        /// </summary>
        public const byte REC_511_CLK = ( 0x7 << 4 );


        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 2048 mV
        /// </summary>
        public const byte GAIN_DIV_1 = 0x00;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 1024 mV
        /// </summary>
        public const byte GAIN_DIV_2 = 0x01;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 512 mV
        /// </summary>
        public const byte GAIN_DIV_4 = 0x02;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 256 mV
        /// </summary>
        public const byte GAIN_DIV_8 = 0x03;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 128 mV
        /// </summary>
        public const byte GAIN_DIV_16 = 0x04;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 64 mV
        /// </summary>
        public const byte GAIN_DIV_32 = 0x05;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 32 mV
        /// </summary>
        public const byte GAIN_DIV_64 = 0x06;
        /// <summary>
        /// ADC calibration gain setting for an ADC full scale voltage Vs of 16 mV
        /// </summary>
        public const byte GAIN_DIV_128 = 0x07;


        /// <summary>
        /// The normal range of the ALS Chip.
        /// </summary>
        public const byte RANGE_NORMAL = 0x00;
        /// <summary>
        /// Scaling ALS measurement value in higher resultion
        /// </summary>
        public const byte RANGE_HIGH = ( 1 << 5 );

        /// <summary>
        /// PS measurement mode is set to raw measurement
        /// </summary>
        public const byte PS_MODE_RAW = 0x00;
        /// <summary>
        /// PS measurement mode is set to normal measurement that subtracts small IR measurement during Visible channel measurement
        /// </summary>
        public const byte PS_MODE_NORM = ( 1 << 2 );

        /// <summary>
        /// Value for the setting the hysteresis value to 24 codes only in the measurement of already decimated output
        /// </summary>
        public const byte HYST_24_CODES = 0x48;

        /// <summary>
        /// Approximate extrapolation of ALS package type measurements into object proximity from PS package type.  Set history value to 2 samples
        /// </summary>
        public const byte HIST_2_SAMP = ( 0x03 );
        /// <summary>
        /// Approximate extrapolation of ALS package type measurements into object proximity from PS package type.  Set history value to 3 samples
        /// </summary>
        public const byte HIST_3_SAMP = ( 0x07 );
        /// <summary>
        /// Approximate extrapolation of ALS package type measurements into object proximity from PS package type.  Set history value to 8 samples
        /// </summary>
        public const byte HIST_8_SAMP = ( 0xFF );

        /// <summary>
        /// ADC offset for approximately 10kOhm environment (rest environment with reasonable background IR)
        /// </summary>
        public const byte ADC_OFFSET_64 = 0x60;
        /// <summary>
        /// ADC offset for approximately 20kOhm environment (rest environment with background IR)
        /// </summary>
        public const byte ADC_OFFSET_128 = 0x70;
        /// <summary>
        /// ADC offset for approximately 40kOhm environment (rest environment with background IR)
        /// </summary>
        public const byte ADC_OFFSET_256 = 0x80;


        private const byte _PART_ID = 0x00;
        private const byte _REV_ID = 0x01;
        private const byte _SEQ_ID = 0x02;

        private const byte _INT_CFG = 0x03;
        private const byte _IRQ_ENABLE = 0x04;
        private const byte _IRQ_MODE1 = 0x05;
        private const byte _IRQ_MODE2 = 0x06;

        private const byte _HW_KEY = 0x07;
        
        private const byte _MEAS_RATE = 0x08;
        private const byte _MEAS_RATE0 = 0x08;
        private const byte _MEAS_RATE1 = 0x09;
        private const byte _ALS_RATE = 0x09;
        private const byte _PS_RATE = 0x0A;

        private const byte _ALS_LOW_TH0 = 0x0B;
        private const byte _ALS_LOW_TH1 = 0x0C;
        private const byte _ALS_HI_TH0 = 0x0D;
        private const byte _ALS_HI_TH1 = 0x0E;

        private const byte _PS_LED21 = 0x0F;
        private const byte _PS_LED3 = 0x10;

        private const byte _PS1_TH0 = 0x11;
        private const byte _PS1_TH1 = 0x12;
        private const byte _PS2_TH0 = 0x13;
        private const byte _PS2_TH1 = 0x14;
        private const byte _PS3_TH0 = 0x15;
        private const byte _PS3_TH1 = 0x16;

        private const byte _UCOEF0 = 0x13;
        private const byte _UCOEF1 = 0x14;
        private const byte _UCOEF2 = 0x15;
        private const byte _UCOEF3 = 0x16;

        private const byte _PARAM_WR = 0x17;
        private const byte _COMMAND = 0x18;

        private const byte _RESPONSE = 0x20;
        private const byte _IRQ_STATUS = 0x21;

        private const byte _ALS_VIS_DATA0 = 0x22;
        private const byte _ALS_VIS_DATA1 = 0x23;
        private const byte _ALS_IR_DATA0 = 0x24;
        private const byte _ALS_IR_DATA1 = 0x25;
        private const byte _PS1_DATA0 = 0x26;
        private const byte _PS1_DATA1 = 0x27;
        private const byte _PS2_DATA0 = 0x28;
        private const byte _PS2_DATA1 = 0x29;
        private const byte _PS3_DATA0 = 0x2A;
        private const byte _PS3_DATA1 = 0x2B;
        private const byte _AUX_DATA0 = 0x2C;
        private const byte _AUX_DATA1 = 0x2D;
        private const byte _UVINDEX0 = 0x2C;
        private const byte _UVINDEX1 = 0x2D;
        private const byte _PARAM_RD = 0x2E;
        private const byte _CHIP_STAT = 0x30;
        private const byte _ANA_IN_KEY = 0x3B;

        /// <summary>
        /// Query parameter
        /// </summary>
        public const byte _PARAM_QUERY = 0x80;
        /// <summary>
        /// Set parameter
        /// </summary>
        public const byte _PARAM_SET = 0xA0;
        /// <summary>
        /// And parameter
        /// </summary>
        public const byte _PARAM_AND = 0xC0;
        /// <summary>
        /// Or parameter
        /// </summary>
        public const byte _PARAM_OR = 0xE0;

        public const byte _NOP = 0x00;
        public const byte _RESET = 0x01;
        public const byte _BUSADDR = 0x02;

        public const byte _PS_FORCE = 0x05;
        public const byte _ALS_FORCE = 0x06;
        public const byte _PSALS_FORCE = 0x07;

        public const byte _PS_PAUSE = 0x09;
        public const byte _ALS_PAUSE = 0x0A;
        public const byte _PSALS_PAUSE = 0x0B;

        public const byte _PS_AUTO = 0x0D;
        public const byte _ALS_AUTO = 0x0E;
        public const byte _PSALS_AUTO = 0x0F;

        public const byte _I2C_ADDR = 0x00;
        public const byte _CHLIST = 0x01;

        public const byte _PSLED12_SELECT = 0x02;
        public const byte _PSLED3_SELECT = 0x03;
        public const byte _PS_ENCODING = 0x05;
        public const byte _ALS_ENCODING = 0x06;

        public const byte _PS1_ADCMUX = 0x07;
        public const byte _PS2_ADCMUX = 0x08;
        public const byte _PS3_ADCMUX = 0x09;

        public const byte _PS_ADC_COUNTER = 0x0A;
        public const byte _PS_ADC_GAIN = 0x0B;
        public const byte _PS_ADC_MISC = 0x0C;

        public const byte _ALS_IR_ADCMUX = 0x0E;
        public const byte _AUX_ADCMUX = 0x0F;

        public const byte _ALS_VIS_ADC_COUNTER = 0x10;
        public const byte _ALS_VIS_ADC_GAIN = 0x11;
        public const byte _ALS_VIS_ADC_MISC = 0x12;

        public const byte _ALS_HYST = 0x16;
        public const byte _PS_HYST = 0x17;
        public const byte _PS_HISTORY = 0x18;
        public const byte _ALS_HISTORY = 0x19;
        public const byte _ADC_OFFSET = 0x1A;

        public const byte _LED_REC = 0x1C;
        public const byte _ALS_IR_ADC_COUNTER = 0x1D;
        public const byte _ALS_IR_ADC_GAIN = 0x1E;
        public const byte _ALS_IR_ADC_MISC = 0x1F;

        /// <summary>
        /// Default value for PSLED12_SELECT parameter setting.  PS1 driven by LED1, PS2 driven by LED2
        /// </summary>
        public const byte DEFAULT_PSLED12_SELECT = 0x21;
        
        /// <summary>
        /// Default value for PSLED3_SELECT parameter setting.  LED3 On
        /// </summary>
        public const byte DEFAULT_PSLED3_SELECT = Si114x.EN_LED3;
        
        /// <summary>
        /// Default value for PS1_ADCMUX parameter setting.  Large IR diode.
        /// </summary>
        public const byte DEFAULT_PS1_ADCMUX = Si114x.MUX_LARGE_IR;
        
        /// <summary>
        /// Default value for PS2_ADCMUX parameter setting.  Large IR diode.
        /// </summary>
        public const byte DEFAULT_PS2_ADCMUX = Si114x.MUX_LARGE_IR;
        
        /// <summary>
        /// Default value for PS3_ADCMUX parameter setting.  Large IR diode.
        /// </summary>
        public const byte DEFAULT_PS3_ADCMUX = Si114x.MUX_LARGE_IR;
        
        /// <summary>
        /// Default value for PS_ADC_COUNTER parameter setting.  2^9-1 multiple recovery time.
        /// </summary>
        public const byte DEFAULT_PS_ADC_COUNTER = Si114x.REC_511_CLK;
        
        /// <summary>
        /// Default value for PS_ADC_MISC parameter setting.  Normal signal range.  ADC output difference from PS measurement in normal mode
        /// </summary>
        public const byte DEFAULT_PS_ADC_MISC = Si114x.PS_MODE_NORM;
        
        /// <summary>
        /// Default value for AUX_ADCMUX parameter setting.  Die temperature is measured by the ADC
        /// </summary>
        public const byte DEFAULT_AUX_ADCMUX = Si114x.MUX_TEMP;
        
        /// <summary>
        /// Default value for ALS_VIS_ADC_COUNTER parameter setting.  Respecitve ADC initialized with 2^9-1 times multiple recovery time
        /// </summary>
        public const byte DEFAULT_ALS_VIS_ADC_COUNTER = Si114x.REC_511_CLK;
        
        /// <summary>
        /// Default value for ALS_HYST parameter setting.  24 code change in measurement value from previous measurement value necessary for ALS interrupt event, if configured
        /// </summary>
        public const byte DEFAULT_ALS_HYST = Si114x.HYST_24_CODES;
        
        /// <summary>
        /// Default value for PS_HYST parameter setting.  24 code change in measurement value from previous measurement value necessary for PS interrupt event, if configured
        /// </summary>
        public const byte DEFAULT_PS_HYST = Si114x.HYST_24_CODES;
        
        /// <summary>
        /// Default value for PS_HISTORY parameter setting.
        /// </summary>
        public const byte DEFAULT_PS_HISTORY = Si114x.HIST_2_SAMP;
        
        /// <summary>
        /// Default value for ALS_HISTORY parameter setting.
        /// </summary>
        public const byte DEFAULT_ALS_HISTORY = Si114x.HIST_2_SAMP;
        
        /// <summary>
        /// Default value for ADC_OFFSET parameter setting.
        /// </summary>
        public const byte DEFAULT_ADC_OFFSET = Si114x.ADC_OFFSET_256;
        
        /// <summary>
        /// Default value for ALS_IR_ADC_COUNTER parameter setting.  ADC recovery circuit is initialized with 2^9-1 recovery time multiple
        /// </summary>
        public const byte DEFAULT_ALS_IR_ADC_COUNTER = Si114x.REC_511_CLK;

        private const UInt16 SIGNATURE = 0x1140;    // configuration file signature for non-UV devices
        private const UInt16 SIGNATURE_UV = 0x1132; // configuration file signature for UV devices
        private const int RegisterCache_NumBytesSaved = 19;
        private const int ParameterCache_NumBytesSaved = 32;
        private const int RegisterCache_StartIndexSaved = 0x04;
        private const int ParameterCache_StartIndexSaved = 0x00;
        private const string ConfigFileRegistersHeading = "#Registers";
        private const string ConfigFileParametersHeading = "#Parameters";

        /// <summary>
        /// The last response.  Should be checkes as non-zero as soon as possible _after previous command is completed (check commands for details)._
        /// </summary>
        public byte LastResponse = 0;
        /// <summary>
        /// The last parameter write.  Should be checkes as non-zero as soon as possible _after previous command is completed (check commands for details)._
        /// </summary>
        public byte LastParamWrite = 0;
        /// <summary>
        /// The last parameter read.  Should be checkes as non-zero as soon as possible _after previous command is completed (check commands for details)._
        /// </summary>
        public byte LastParamRead = 0;
        /// <summary>
        /// Indicates whether the device supports UV measurement (true) or not (false).
        /// </summary>
        public bool  HasUV = false;
        /// <summary>
        /// The number of LED drivers varies by device type, one for each corresponding LED drive output on
        /// the selected device type.
        /// </summary>
        public int LEDDriverCount = 0;
        /// <summary>
        /// I2C Device SMBBus handle.  Identifies the actual connected platform device.
        /// </summary>
        public int Handle;
        private short Result;
        /// <summary>
        /// The last command issued
        /// </summary>
        public byte LastCommand = ( _PSALS_AUTO);
        private bool Running = false;
        /// <summary>
        /// Indicates whether the device holds the values stored in the cache.
        /// </summary>
        public bool isDeviceCurrent = false;

        private byte[] Values = new byte[16];
        private byte[] RegisterCache = new byte[23];
        private byte[] ParameterCache = new byte[32];

        private enum config_file_read_mode
        {
            none = 0,
            registers = 1,
            parameters = 2,
        }

        #endregion 
        #region Device I / O

        /// <summary>
        /// The keep device current with cache switch, if true, causes accesses to the device to be cached.  Accesses
        /// to values that aren't current in the device cache cause an update of the device cache.  If true, the Si114x
        /// object will keep in sync with the device every register and parameter write, and as such the device is in 
        /// always in the reset condition after constructing the si114x object (with the provided handle for device specific occces).
        /// 
        /// If unchecked, commands might be executed through the execute command interface, that causes an update of the device cache and
        /// invalidates the discretionaray cached somewhere by the client software or firmware.
        /// 
        /// </summary>
        private bool _keepDeviceCurrentWithCache = true;

        /// <summary> Bus command to run instruction on device to retrieve one byte of data.
        /// Implementation per the platform specific library providing communication to the Si114x. byte PT_i2c_smbus_read_byte(int device_handle)
        /// </summary>
        /// <param name="device_handle">Handle of Si114x device on interface</param>
        /// <returns>byte</returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_i2c_smbus_read_byte(int device_handle);

        /// <summary>
        /// Bus command to run instruction on device to write one byte of data
        /// Implementation per the platform specific library providing communication to the Si114x. void PT_i2c_smbus_write_byte(int device_handle,byte command)
        /// </summary>
        /// <param name="device_handle"></param>
        /// <param name="command"></param>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_i2c_smbus_write_byte(int device_handle, byte command);

        /// <summary>
        /// Bus command to access ‘Read Byte’ protocol on Si114x
        /// Implementation per the platform specific library providing communication to the Si114x. byte PT_i2c_smbus_read_byte_data(int device_handle, byte command)
        /// </summary>
        /// <param name="device_handle"> Platform specific interface instance handle</param>
        /// <param name="command"> Access Si114x specific identifing attribute</param>
        /// <returns>The value obtained at the Si114x identified with the command byte</returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_i2c_smbus_read_byte_data(int device_handle, byte command);

        /// <summary>
        /// Bus command to access ‘Write Byte’ protocol on Si114x
        /// Implementation per the platform specific library providing communication to the Si114x. void PT_i2c_smbus_write_byte_data(int device_handle, byte command, byte data)
        /// </summary>
        /// <param name="device_handle">Platform specific interface instance handle</param>
        /// <param name="command"> Identifies an Si114x specific identified location</param>
        /// <param name="data"> Value to be written to the Si114x identified location</param>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_i2c_smbus_write_byte_data(int device_handle, byte command, byte data);

        /// <summary>
        /// Bus command to access ‘Write Block’ protocol on Si114x
        /// Implementation per the platform specific library providing communication to the Si114x. void PT_i2c_smbus_write_i2c_block_data(int device_handle, byte command, byte length, byte values[])
        /// </summary>
        /// <param name="device_handle">Platform specific interface instance handle</param>
        /// <param name="command">byte to retrieve from</param>
        /// <param name="length">byte length</param>
        /// <param name="values">byte values to write</param>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_i2c_smbus_write_i2c_block_data(int device_handle, byte command, byte length, byte[] values);

        /// <summary>
        /// Bus command to access ‘Read Block’ protocol on Si114x
        /// Implementation per the platform specific library providing communication to the Si114x. void PT_i2c_smbus_read_i2c_block_data(int device_handle, byte command, byte length, byte values[])
        /// </summary>
        /// <param name="device_handle">Platform specific interface instance handle</param>
        /// <param name="command">byte to retrieve from</param>
        /// <param name="length">byte length</param>
        /// <param name="values">byte values to read</param>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_i2c_smbus_read_i2c_block_data(int device_handle, byte command, byte length, byte[] values);

        /// <summary>
        /// Get the number of polled samples available
        /// </summary>
        /// <param name="device_handle">Si114x Handle</param>
        /// <returns> The number of Polled samples available for reading - for WinMobile an Interrupts is handled by polling the device registers while connected</returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_si114x_irq_queue_numentries(int device_handle);

		/// <summary>
		/// Sets the maximum number of userspace IRQ queue entries
		/// </summary>
        /// <param name="device_handle">Si114x Handle</param>
		/// <param name="max_entries"></param>
		/// <returns></returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_si114x_irq_queue_set_max_entries(int  device_handle, int max_entries);

        /// <summary>
        /// Get the Si114x IRQ the maximum number of userspace IRQ queue entries
        /// </summary>
        /// <param name="device_handle">Si114x Handle</param>
        /// <returns> The number of interrupt queue entries</returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_si114x_irq_queue_get_max_entries(int device_handle);

		/// <summary>
		/// Flush the sample queue
		/// </summary>
        /// <param name="device_handle">Si114x Handle</param>
		/// <returns></returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_si114x_irq_queue_flush(int device_handle);

		/// <summary>
		/// Pop a Si114x IRQ sample from the queue
		/// </summary>
        /// <param name="device_handle">Si114x Handle</param>
		/// <param name="samples">Sample object with event information to be filled in with the next event</param>
		/// <returns></returns>
        [DllImport("Si114x_PGM_Toolkit.dll")]
        private static extern short PT_si114x_irq_queue_pop(int device_handle, [In, MarshalAs(UnmanagedType.LPStruct)]IRQ_SAMPLE samples);



        /// <summary>
        /// Constructor for Si114x object intended to provide Si114x device I/O interface to software client.
        /// Constructor also handles asynchronous initialization by pausing device measurments, and updating the cache.
        /// </summary>
        /// <param name="Handle"> Platform specific instance handle for the Si114x</param>
        public Si114x(
              int Handle
            )
        {
            // The handle is stored first because every bus call below, including the pause and the
            // cache reload, goes through it.
            this.Handle = Handle;
            // LastCommand starts as PSALS_AUTO, so this pause always passes its own guard. It
            // stops any autonomous measurement left running on the chip, and Running stays false
            // so the parameter queries in UpdateCache can run.
            PSALS_PAUSE();
            // The cache must be loaded before the switch below, because PART_ID is read from
            // RegisterCache and not from the bus.
            UpdateCache();
                
                
            // A part ID not listed here leaves HasUV false and LEDDriverCount 0. Such a part is
            // then treated as non-UV when configuration files are saved and restored.
            switch (PART_ID)
            {
                case PART_SI1132: 
                    HasUV = true;
                    LEDDriverCount = 0;
                    break;
                case PART_SI1141: 
                    HasUV = false;
                    LEDDriverCount = 1;
                    break;
                case PART_SI1142: 
                    HasUV = false;
                    LEDDriverCount = 2;
                    break;
                case PART_SI1143: 
                    HasUV = false;
                    LEDDriverCount = 3;
                    break;
                case PART_SI1145: 
                    HasUV = true;
                    LEDDriverCount = 1;
                    break;

                case PART_SI1146: 
                    HasUV = true;
                    LEDDriverCount = 2;
                    break;
                case PART_SI1147: 
                    HasUV = true;
                    LEDDriverCount = 3;
                    break;
            }
            
        }

        /// <summary>
        /// The keep device current with cache switch, if true, causes accesses to the device to be cached.  Accesses
        /// to values that aren't current in the device cache cause an update of the device cache.  If true, the Si114x
        /// object will keep in sync with the device every register and parameter write, and as such the device is in 
        /// always in the reset condition after constructing the si114x object (with the provided handle for device specific occces).
        /// 
        /// If unchecked, commands might be executed through the execute command interface, that causes an update of the device cache and
        /// invalidates the discretionaray cached somewhere by the client software or firmware.
        /// 
        /// </summary>
        public bool keepDeviceCurrentWithCache
        {
            get
            {
                return _keepDeviceCurrentWithCache;
            }
            set
            {
                _keepDeviceCurrentWithCache = value;
                // Turning the switch on always pushes the whole cache to the device, even if
                // nothing changed while it was off.
                if (value == true)
                {
                    RestoreDeviceFromCache();
                }
            }
        }

        /// <summary>
        /// Reload cache from device - Si114x.  This function overwrites the cached register and parameter values with their device correspondents.
        /// </summary>
        public void UpdateCache()
        {
            // This reads 15 bytes from offset 0x00, filling cache slots 0x00 to 0x0E.
            Result = PT_i2c_smbus_read_i2c_block_data(Handle, _PART_ID, 0x0F, RegisterCache);
            if (Result < 0)
            {
                throw new IOException("Cannot update cache");
            }
            // Offsets 0x0F to 0x16 are read into the scratch buffer and then copied into place.
            // RegisterCache has 23 bytes, so 0x16 is the last register it holds.
            Result = PT_i2c_smbus_read_i2c_block_data(Handle, _PS_LED21, 0x08, Values);
            if (Result < 0)
            {
                throw new IOException("Cannot update cache");
            }
            Buffer.BlockCopy(Values, 0, RegisterCache, _PS_LED21, 8);
            // All 32 parameters are queried one command at a time. Each PARAM_QUERY writes its
            // result into ParameterCache, so this loop throws if a measurement loop is running.
            for (byte Parameter = 0x00; Parameter <= 0x1F; Parameter++)
            {
                PARAM_QUERY(Parameter);
            }

            // This is reached only when every read and query succeeded. An exception earlier
            // leaves isDeviceCurrent at its previous value.
            isDeviceCurrent = true;
        }

        /// <summary>
        /// Save cache to file or stream
        /// </summary>
        /// <param name="stream">Stream reference memory to backup to</param>
        /// <param name="binary">provide binary storage with more compactness (less cleanly readable)</param>
        public void SaveCache(Stream stream, bool binary = false)
        {
            if (binary == true)
            {
                SaveCacheBinary(stream);
                return;
            }

            // Text format: the signature line, then "#Registers" with "index,XXh" lines, then
            // "#Parameters" with more such lines. The index is decimal and the value is two hex
            // digits with an "h" suffix. For example, register 4 holding 0x2D is written as
            // "4,2Dh".
            StreamWriter writer = new StreamWriter(stream);

            // write header
            if (HasUV == true )
            {
                // The 16-bit signature formats as four hex digits despite "X2". For example,
                // SIGNATURE_UV is written as "1132h".
                writer.WriteLine(SIGNATURE_UV.ToString("X2") + "h");
            }
            else
            {
                writer.WriteLine(SIGNATURE.ToString("X2") + "h");
            }
            writer.WriteLine( ConfigFileRegistersHeading);

            // write register cache contents
            for (int Index = 0; Index < RegisterCache_NumBytesSaved; Index++)
            {
                // write index, a comma, and cache contents in hex up to 2 bytes
                writer.WriteLine((Index + RegisterCache_StartIndexSaved).ToString() + "," + RegisterCache[Index + RegisterCache_StartIndexSaved].ToString("X2") + "h");
            }

            // write parameters header
            writer.WriteLine(ConfigFileParametersHeading);
            // write parameter cache contents
            for (int Index = 0; Index < ParameterCache_NumBytesSaved; Index++)
            {
                // write index, a comma, and cache contents in hex up to 2 bytes
                writer.WriteLine((Index + ParameterCache_StartIndexSaved).ToString() + "," + ParameterCache[Index + ParameterCache_StartIndexSaved].ToString("X2") + "h");
            }

            // Close the file
            writer.Close();
        }

        /// <summary>
        /// Save cache to file or stream
        /// </summary>
        /// <param name="stream">Stream-referenced memory to save backup state to</param>
        public void SaveCacheBinary(Stream stream)
        {
            // Binary layout: a 2-byte little-endian signature, then 19 register bytes from offset
            // 0x04, then 32 parameter bytes. The total is 53 bytes, and there are no headings or
            // indices.
            BinaryWriter writer = new BinaryWriter(stream);

            // write header
            if (HasUV == true)
            {
                writer.Write(SIGNATURE_UV);
            }
            else
            {
                writer.Write(SIGNATURE);
            }
            // Write the register and parameter caches to the file
            writer.Write(RegisterCache, RegisterCache_StartIndexSaved, RegisterCache_NumBytesSaved);
            writer.Write(ParameterCache, ParameterCache_StartIndexSaved, ParameterCache_NumBytesSaved);
            // As with the text writer, closing here closes the caller's stream.
            writer.Close();
        }

        /// <summary>
        /// Restore the object device cache from the memory Stream
        /// </summary>
        /// <param name="stream">Stream-referenced memory to restore device cache and all cache state attributes</param>
        /// <param name="binary">Binary format configuration switch (configured at backup)</param>
        public void RestoreCache(Stream stream, bool binary = false)
        {
            if (binary == true)
            {
                RestoreCacheBinary(stream);
                return;
            }
            StreamReader reader;
            string Text = "";
            int lineCount = 0;
            UInt16 Signature = 0x0000;
            // The file is parsed into temporary arrays, and the live caches are replaced only
            // after the whole file parsed. Any format error therefore leaves the caches and the
            // device unchanged. Slots the file does not mention stay zero and are copied as zero.
            byte[] RegisterCache_TEMP = new byte[RegisterCache.Length];
            byte[] ParameterCache_TEMP = new byte[ParameterCache.Length];
            config_file_read_mode config_read_mode = config_file_read_mode.none;
            string[] value;
            byte register_index = 0;
            byte register_value = 0;


            try
            {
                reader = new StreamReader(stream);
                // read header: 4-hex char file signature, ignore comments and empty lines
                Text = reader.ReadLine();

                // Comment and blank lines before the signature are skipped. A file that is empty,
                // or has only comments, makes Text null. The resulting exception is caught below
                // and reported as a bad signature line.
                while (Text.StartsWith("#") || Text == "")
                {
                    Text = reader.ReadLine();
                    lineCount++;
                }
                lineCount++;

                // One trailing "h" suffix is optional, and the digits are read as hex. "1140h" and
                // "1140" both give 0x1140.
                Signature = UInt16.Parse(Text.TrimEnd('h'), NumberStyles.HexNumber);
            }
            catch
            {
                throw new IOException("Invalid configuration file.  The signature line of the file is in an invalid format.");
            }

            // The signature must first be one that is known at all. It must then match this
            // device's UV capability, so a UV file cannot be loaded into a non-UV part or the
            // reverse.
            if (Signature != SIGNATURE && Signature != SIGNATURE_UV)
            {
                throw new IOException("Invalid configuration file.  The signature line of the file does not match any of supported signature");
            }

            if (HasUV == true)
            {
                if (Signature != SIGNATURE_UV)
                {
                    throw new IOException("Incompatible configuration file.  The signature line of the file does not match the UV device type configuration signature");
                }
            }
            else
            {
                if (Signature != SIGNATURE)
                {
                    throw new IOException("Incompatible configuration file.  The signature line of the file does not match the non-UV device type configuration signature");
                }
            }

            // read body
            config_read_mode = config_file_read_mode.none;
            value = null;

            // read the file
            while ((Text = reader.ReadLine()) != null)
            {
                lineCount++;

                // Headings must match exactly, with no surrounding spaces. Any other line that
                // starts with "#" is a comment, and it is skipped below.
                if (Text == ConfigFileRegistersHeading)
                {
                    config_read_mode = config_file_read_mode.registers;
                }
                else if (Text == ConfigFileParametersHeading)
                {
                    config_read_mode = config_file_read_mode.parameters;
                }
                else if (!Text.StartsWith("#") &&
                    Text != "")
                {
                    // Exactly one comma is allowed. A line such as "4,2Dh,x" splits into three
                    // parts and is rejected.
                    value = Regex.Split(Text, ",");
                    if (value.Length != 2)
                    {
                        throw new IOException("Invalid configuration file format at line " + lineCount + ": " + Text + ".  All non-comment lines must be in the format \"nn, mmh\".");
                    }
                    try
                    {
                        // The index is parsed as decimal and the value as hex. Byte.Parse accepts
                        // surrounding spaces, so "4, 2Dh" is read too.
                        register_index = Byte.Parse(value[0]);
                        register_value = Byte.Parse(value[1].TrimEnd('h'), NumberStyles.HexNumber);
                    }
                    catch
                    {
                        throw new IOException("Invalid configuration file format at line " + lineCount + ": " + Text + ".");
                    }

                    if (config_read_mode == config_file_read_mode.registers)
                    {
                        // An index that fits the cache but lies outside the saved range, such as
                        // registers 0 to 3, is accepted here. It is then dropped by the copy after
                        // parsing.
                        if (register_index >= RegisterCache_TEMP.Length)
                        {
                            throw new IOException("Invalid configuration file.  The specified offset at line " + lineCount + ": " + Text + " is greater than the maximum register offset.");
                        }
                        // A repeated index is not an error; the last line for that index wins.
                        RegisterCache_TEMP[register_index] = register_value;
                    }
                    else if (config_read_mode == config_file_read_mode.parameters)
                    {
                        if (register_index >= ParameterCache_TEMP.Length)
                        {
                            throw new IOException("Invalid configuration file.  The specified offset at line " + lineCount + ": " + Text + " is greater than the maximum parameter offset.");
                        }
                        ParameterCache_TEMP[register_index] = register_value;
                    }

                    else
                    {
                        // A data line before any heading is rejected, so every value belongs to a
                        // known section.
                        throw new IOException("Invalid configuration file format at line " + lineCount + ": " + Text + ". The heading " + ConfigFileRegistersHeading + "or " + ConfigFileParametersHeading + "must appear before any data in the config file.");
                    }
                }
            }

            // Close the file
            reader.Close();

            // Only the saved ranges are copied: registers 0x04 to 0x16 and parameters 0x00 to
            // 0x1F. The ID registers 0x00 to 0x02 and INT_CFG at 0x03 keep their current cached
            // values.
            Buffer.BlockCopy(RegisterCache_TEMP, RegisterCache_StartIndexSaved, RegisterCache, RegisterCache_StartIndexSaved, RegisterCache_NumBytesSaved);
            Buffer.BlockCopy(ParameterCache_TEMP, ParameterCache_StartIndexSaved, ParameterCache, ParameterCache_StartIndexSaved, ParameterCache_NumBytesSaved);

            // With the switch on, the new cache is pushed to the device at once. With it off, the
            // device is only marked as out of date.
            if (_keepDeviceCurrentWithCache == true)
            {
                RestoreDeviceFromCache();
            }
            else
            {
                isDeviceCurrent = false;
            }

        }

        /// <summary>
        /// Restore the object device cache from the memory Stream
        /// </summary>
        /// <param name="stream">Stream-referenced memory to restore device cache and all cache state attributes</param>
        public void RestoreCacheBinary(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            UInt16 Signature;
            // This reads a little-endian UInt16, matching the layout SaveCacheBinary writes.
            Signature = reader.ReadUInt16();

            // The same signature and UV-capability checks as the text path apply. They throw
            // before any cache byte changes.
            if (Signature != SIGNATURE && Signature != SIGNATURE_UV)
            {
                throw new IOException("Invalid configuration file");
            }

            if (HasUV == true)
            {
                if (Signature != SIGNATURE_UV)
                {
                    throw new IOException("Incompatible configuration file");
                }
            }
            else
            {
                if (Signature != SIGNATURE)
                {
                    throw new IOException("Incompatible configuration file");
                }
            }

            // As in the text path, the bytes are read into temporary arrays first, so a file shorter
            // than the range that SaveCacheBinary wrote leaves the caches and the device unchanged.
            byte[] RegisterCache_TEMP = reader.ReadBytes(RegisterCache_NumBytesSaved);
            byte[] ParameterCache_TEMP = reader.ReadBytes(ParameterCache_NumBytesSaved);
            if (RegisterCache_TEMP.Length != RegisterCache_NumBytesSaved || ParameterCache_TEMP.Length != ParameterCache_NumBytesSaved)
            {
                throw new IOException("Invalid configuration file");
            }
            Buffer.BlockCopy(RegisterCache_TEMP, 0, RegisterCache, RegisterCache_StartIndexSaved, RegisterCache_NumBytesSaved);
            Buffer.BlockCopy(ParameterCache_TEMP, 0, ParameterCache, ParameterCache_StartIndexSaved, ParameterCache_NumBytesSaved);

            // Closing the reader also closes the caller's stream.
            reader.Close();
            if (_keepDeviceCurrentWithCache == true)
            {
                RestoreDeviceFromCache();
            }
            else
            {
                isDeviceCurrent = false;
            }

        }

        /// <summary>
        /// Restore the device after updating the cache to match that on the device
        /// </summary>
        public void RestoreDeviceFromCache()
        {
            // Eleven bytes starting at IRQ_ENABLE (0x04) cover 0x04 to 0x0E, including HW_KEY at
            // 0x07 and both MEAS_RATE bytes. Together with the next block, this writes the same
            // register range the configuration files save.
            Buffer.BlockCopy(RegisterCache, _IRQ_ENABLE, Values, 0, 11);
            // INT_CFG at 0x03 is outside this block and is not written here.
            Result = PT_i2c_smbus_write_i2c_block_data(Handle, _IRQ_ENABLE, 0x0B, Values);
            if (Result < 0)
            {
                throw new IOException("Cannot write registers");
            }
            // The second block covers 0x0F to 0x16: the LED currents and the three PS threshold
            // pairs.
            Buffer.BlockCopy(RegisterCache, _PS_LED21, Values, 0, 8);
            Result = PT_i2c_smbus_write_i2c_block_data(Handle, _PS_LED21, 0x08, Values);
            if (Result < 0)
            {
                throw new IOException("Cannot write registers");
            }
            // Each PARAM_SET is a separate command, so this throws while a measurement loop is
            // running. A failure part way leaves some parameters written and others not.
            for (byte Parameter = 0x00; Parameter <= 0x1F; Parameter++)
            {
                // Skip Parameter for HWCFG register.  Writing to this parameter (even the correct values for the acutal device)
                // puts the device in Alt Mode.  This is because the it is expected that this register is only accessed it hardware 
                // volatile memory, which clears at POR.
                if (Parameter != 0x1B)
                {
                    PARAM_SET(Parameter, ParameterCache[Parameter]);
                }
            }

            // Set only after every write succeeded.
            isDeviceCurrent = true;

        }

        /// <summary>
        /// Get the next queued IRQ sample for polled interrupt availability
        /// </summary>
        /// <param name="Sample"></param>
        public void GetSample(
              IRQ_SAMPLE Sample)
        {
            // One 13-byte read from IRQ_STATUS (0x21) gets the status byte plus six little-endian
            // 16-bit channels, ending at 0x2D.
            Result = PT_i2c_smbus_read_i2c_block_data(Handle, _IRQ_STATUS, 0x0D, Values);
            if (Result < 0)
            {
                throw new IOException("Cannot get sample");
            }
            Sample.IRQ_STATUS = Values[0];
            // Low byte first. For example, Values[1] = 0x34 and Values[2] = 0x12 give 0x1234.
            Sample.ALS_VIS_DATA = (UInt16)(Values[1] + Values[2] * 256);
            Sample.ALS_IR_DATA = (UInt16)(Values[3] + Values[4] * 256);
            Sample.PS1_DATA = (UInt16)(Values[5] + Values[6] * 256);
            Sample.PS2_DATA = (UInt16)(Values[7] + Values[8] * 256);
            Sample.PS3_DATA = (UInt16)(Values[9] + Values[10] * 256);
            // 0x2C to 0x2D is also the UVINDEX address, so on UV parts this field holds whatever
            // the chip reports there.
            Sample.AUX_DATA = (UInt16)(Values[11] + Values[12] * 256);
        }
        #endregion
        #region Register / Parameter Access
        // Register Access

        /// <summary>
        /// Device Register PART_ID.  Probe device for part inormation
        /// </summary>
        public byte PART_ID
        {
            get
            {
                return RegisterCache[_PART_ID];
            }
        }
        // Register Access

        /// <summary>
        /// Device Register REV_ID.  Device revision ID
        /// </summary>
        public byte REV_ID
        {
            get
            {
                return RegisterCache[_REV_ID];
            }
        }
        // Register Access

        /// <summary>
        /// Device Register SEQ_ID.  Sequence Identification
        /// </summary>
        public byte SEQ_ID
        {
            get
            {
                return RegisterCache[_SEQ_ID];
            }
        }

        // Private function to write and set cache on write to value.  This automates the wrinting of register 
        // values to the device and cache to keep the device and cache updated as per the keepDeviceCurrentWithCache
        // switch by the client software or firmware.
        private void UpdateRegisterCacheValue(byte offset, byte value, string register_name)
        {
            // The bus is written only when the value changed and the switch is on. If the write
            // throws, the cache keeps its old value.
            if ((value != RegisterCache[offset]) && (_keepDeviceCurrentWithCache == true))
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, offset, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write " + register_name);
                }
            }
            else if (value != RegisterCache[offset])
            {
                isDeviceCurrent = false;
            }

            RegisterCache[offset] = value;
            Display("0x" + value.ToString("X2"), register_name);
        }

        // Private function to write and set cache on write to value for two byte register values.  
        // This automates the wrinting of register 
        // values to the device and cache to keep the device and cache updated as per the keepDeviceCurrentWithCache
        // switch by the client software or firmware.
        private void UpdateRegisterCacheValue(byte offset_lsb, byte offset_msb, UInt16 value, string register_name)
        {
            // Split little-endian. For example, 0x1234 gives Values[0] = 0x34 and Values[1] =
            // 0x12.
            Values[0] = (byte)(value % 256);
            Values[1] = (byte)(value / 256);

            // Both bytes go out in one 2-byte block write starting at the low offset. offset_msb
            // is used only for the cache comparison and store, so it must be offset_lsb + 1 on the
            // device.
            if ((Values[0] != RegisterCache[offset_lsb] || Values[1] != RegisterCache[offset_msb]) &&
                (_keepDeviceCurrentWithCache == true))
            {
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, offset_lsb, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write " + register_name);
                }
            }
            else if (Values[0] != RegisterCache[offset_lsb] || Values[1] != RegisterCache[offset_msb])
            {
                isDeviceCurrent = false;
            }

            RegisterCache[offset_lsb] = Values[0];
            RegisterCache[offset_msb] = Values[1];
            Display("0x" + value.ToString("X4"), register_name);
        }

        /// <summary>
        /// Function to write and set cache on write to value. Automates parameter and cache
        /// updates.  Stores and retreives the current value from the cache when the parameter 
        /// query is not required for a cached read opertion.
        /// </summary>
        /// <param name="Parameter">Parameter to cache</param>
        /// <param name="value">Value to cache</param>
        public void UpdateParameterCacheValue( 
              byte Parameter
            , byte value
            )
        {
            // PARAM_SET goes through ExecuteCommand, so this throws while a measurement loop is
            // running and the switch is on. The cache is then left unchanged.
            if (value != ParameterCache[Parameter] && _keepDeviceCurrentWithCache)
            {
                PARAM_SET(Parameter, value);
            }
            else if (value != ParameterCache[Parameter])
            {
                    isDeviceCurrent = false;
            }

            // The parameter index must be 0x00 to 0x1F. ParameterCache has 32 slots, and larger
            // values would also collide with the command opcode bits.
            ParameterCache[Parameter] = value;

            DisplayParameter(Parameter, value);
        }

        /// <summary>
        /// Device Register INT_CFG. HW interrupt configurations.
        /// </summary>
        public byte INT_CFG
        {
            get
            {
                return RegisterCache[_INT_CFG];
            }
            set
            {
                UpdateRegisterCacheValue(_INT_CFG, value, "INT_CFG");
            }
        }

        /// <summary>
        /// Device Register IRQ_ENABLE. Interrupt sources enable bits
        /// </summary>
        public byte IRQ_ENABLE
        {
            get
            {
                return RegisterCache[_IRQ_ENABLE];
            }
            set
            {
                UpdateRegisterCacheValue(_IRQ_ENABLE, value, "IRQ_ENABLE");
            }
        }

        /// <summary>
        /// Device Register IRQ_MODE1. Interrupt **conditions** configuration register. IRQ_MODE1 and IRQ_MODE2 do not enable IRQ pin output
        /// </summary>
        public byte IRQ_MODE1
        {
            get
            {
                return RegisterCache[_IRQ_MODE1];
            }
            set
            {
                UpdateRegisterCacheValue(_IRQ_MODE1, value, "IRQ_MODE1");
            }
        }

        /// <summary>
        /// Device Register IRQ_MODE2. Interrupt **conditions** configuration register. IRQ_MODE1 and IRQ_MODE2 do not enable IRQ pin output
        /// </summary>
        public byte IRQ_MODE2
        {
            get
            {
                return RegisterCache[_IRQ_MODE2];
            }
            set
            {
                UpdateRegisterCacheValue(_IRQ_MODE2, value, "IRQ_MODE2");
            }
        }
        /// <summary>
        /// Hardware Key must be set to 0x17. Device registers are not writable without setting this key.  Prevents accidental access to device measurement control registers.
        /// </summary>
        public byte HW_KEY
        {
            get
            {
                return RegisterCache[_HW_KEY];
            }
            set
            {
                UpdateRegisterCacheValue(_HW_KEY, value, "HW_KEY");
            }
        }

        /// <summary>
        /// Device Measurement Rate register is 16-bits wide.  A zero value disables device measurements any other 16-bit value wrirten enables and loads measurement delays.  If UV device use this 16-bit 
        /// wide register
        /// </summary>
        public UInt16 UV_MEAS_RATE
        {
            get
            {
                // The low byte is at 0x08 and the high byte at 0x09. 0x09 is also the ALS_RATE
                // slot, so setting UV_MEAS_RATE and ALS_RATE overwrite each other in both the
                // cache and the device.
                return (UInt16)(RegisterCache[_MEAS_RATE0] + RegisterCache[_MEAS_RATE1] * 256);
            }
            set
            {
                UpdateRegisterCacheValue(_MEAS_RATE0, _MEAS_RATE1, value, "MEAS_RATE");
            }
        }
        /// <summary>
        /// Device Measurement Rate register is 16-bits wide.  A zero value disables device measurements any other 16-bit value wrirten enables and loads measurement delays.  If Non-UV device, 
        /// use this set of register to write an 8-bit wide register MEAS_RATE.
        /// </summary>
        public byte MEAS_RATE
        {
            get
            {
                // This reads only the low byte of the 16-bit rate pair at 0x08.
                return RegisterCache[_MEAS_RATE0];
            }
            set
            {
                UpdateRegisterCacheValue(_MEAS_RATE0, value, "MEAS_RATE");
            }
        }
        /// <summary>
        /// A delay prior to enabling the first ALS measurement following a sleep or suspend command. A common choice is to set this register to a value of 1 to 5, which corresponds to a delay of 0.25 - 1.25 ms. A value of 0 starts the first ALS measurement immediately. Register is single byte
        /// </summary>
        public byte ALS_RATE
        {
            get
            {
                return RegisterCache[_ALS_RATE];
            }
            set
            {
                UpdateRegisterCacheValue(_ALS_RATE, value, "ALS_RATE");
            }
        }

        /// <summary>
        /// A delay prior to enabling the first measurement for any proximity sensor following a sleep or suspend command. A common choice is to set this register to a value of 1 to 5, which corresponds to a delay of 0.25 - 1.25 ms. A value of 0 starts the first proximity sensor measurements immediately. Register is single byte
        /// </summary>
        public byte PS_RATE
        {
            get
            {
                return RegisterCache[_PS_RATE];
            }
            set
            {
                UpdateRegisterCacheValue(_PS_RATE, value, "PS_RATE");

            }
        }
        /// <summary>
        ///  This register is a 16-bit value stored in 2 bytes. This register corresponds to the low threshold BELOW which an ALS interrupt is generated. This is a 16-bit unsigned integer. Refer to the ALS_INT bit for ALS interrupt enabling.
        /// </summary>
        public UInt16 ALS_LOW_TH
        {
            get
            {
                return (UInt16)(RegisterCache[_ALS_LOW_TH0] + RegisterCache[_ALS_LOW_TH1] * 256);
            }
            set
            {
                UpdateRegisterCacheValue(_ALS_LOW_TH0, _ALS_LOW_TH1, value, "ALS_LOW_TH");
            }
        }

        /// <summary>
        /// This register is a 16-bit value stored in 2 bytes. This register corresponds to the low threshold ABOVE which an ALS interrupt is generated. This is a 16-bit unsigned integer. Refer to the ALS_INT bit for ALS interrupt enabling 
        /// </summary>
        public UInt16 ALS_HI_TH
        {
            get
            {
                return (UInt16)(RegisterCache[_ALS_HI_TH0] + RegisterCache[_ALS_HI_TH1] * 256);
            }
            set
            {
                UpdateRegisterCacheValue(_ALS_HI_TH0, _ALS_HI_TH1, value, "ALS_HI_TH");
            }
        }

        /// <summary>
        /// Configuration for the proximity sensing LEDS when used.  Values of this register set the source current to the LED
        /// </summary>
        public byte PS_LED21
        {
            get
            {
                return RegisterCache[_PS_LED21];
            }
            set
            {
                UpdateRegisterCacheValue(_PS_LED21, value, "PS_LED21");
            }
        }
        /// <summary>
        /// Configuration for the proximity sensing LEDS when used.  Values of this register set the source current to the LED.  This register does not exist for the Si1141 and Si1142
        /// </summary>
        public byte PS_LED3
        {
            get
            {
                return RegisterCache[_PS_LED3];
            }
            set
            {
                UpdateRegisterCacheValue(_PS_LED3, value, "PS_LED3");
            }
        }
        /// <summary>
        /// PS1 interrupt threshold registers set limits for the ALS Interrupt handling
        /// </summary>
        public UInt16 PS1_TH
        {
            get
            {
                return (UInt16)(RegisterCache[_PS1_TH0] + RegisterCache[_PS1_TH1] * 256);
            }
            set
            {
                UpdateRegisterCacheValue(_PS1_TH0, _PS1_TH1, value, "PS1_TH");
            }
        }
        /// <summary>
        /// PS2 interrupt threshold registers set limits for the ALS Interrupt handling
        /// </summary>
        public UInt16 PS2_TH
        {
            get
            {
                return (UInt16)(RegisterCache[_PS2_TH0] + RegisterCache[_PS2_TH1] * 256);
            }
            set
            {
                UpdateRegisterCacheValue(_PS2_TH0, _PS2_TH1, value, "PS2_TH");
            }
        }
        /// <summary>
        /// PS3 interrupt threshold registers set limits for the ALS Interrupt handling
        /// </summary>
        public UInt16 PS3_TH
        {
            get
            {
                return (UInt16)(RegisterCache[_PS3_TH0] + RegisterCache[_PS3_TH1] * 256);
            }
            set
            {
                UpdateRegisterCacheValue(_PS3_TH0, _PS3_TH1, value, "PS3_TH");
            }
        }
        /// <summary>
        /// UV uncompensated not device meausure register 0. BYTE 0 of the UCOF_0 through UCOF_4 UV Sensing Coefficients
        /// </summary>
        public byte UCOEF0
        {
            get
            {
                // The UCOEF accessors bypass the caches. Their addresses 0x13 to 0x16 are the same
                // as the PS2_TH and PS3_TH cache slots, so a write here leaves those cached values
                // stale until UpdateCache runs.
                Result = PT_i2c_smbus_read_byte_data(Handle, _UCOEF0);
                if (Result < 0)
                {
                    throw new IOException("Cannot read UCOEF0");
                }

                return (byte)Result;
            }
            set
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, _UCOEF0, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write UCOEF0");
                }

                Display("0x" + value.ToString("X2"), "UCOEF0");
            }
        }
        /// <summary>
        /// UV uncompensated not device meausure register 1. BYTE 1 of the UCOF_0 through UCOF_4 UV Sensing Coefficients
        /// </summary>
        public byte UCOEF1
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _UCOEF1);
                if (Result < 0)
                {
                    throw new IOException("Cannot read UCOEF1");
                }

                return (byte)Result;
            }
            set
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, _UCOEF1, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write UCOEF1");
                }

                Display("0x" + value.ToString("X2"), "UCOEF1");
            }
        }
        /// <summary>
        /// UV uncompensated not device meausure register 2. BYTE 2 of the UCOF_0 through UCOF_4 UV Sensing Coefficients
        /// </summary>
        public byte UCOEF2
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _UCOEF2);
                if (Result < 0)
                {
                    throw new IOException("Cannot read UCOEF2");
                }

                return (byte)Result;
            }
            set
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, _UCOEF2, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write UCOEF2");
                }

                Display("0x" + value.ToString("X2"), "UCOEF2");
            }
        }
        /// <summary>
        /// UV uncompensated not device meausure register 3. BYTE 3 of the UCOF_0 through UCOF_4 UV Sensing Coefficients
        /// </summary>
        public byte UCOEF3
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _UCOEF3);
                if (Result < 0)
                {
                    throw new IOException("Cannot read UCOEF3");
                }

                return (byte)Result;
            }
            set
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, _UCOEF3, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write UCOEF3");
                }

                Display("0x" + value.ToString("X2"), "UCOEF3");
            }
        }
        /// <summary>
        /// Places contents into corresponding device parameter register
        /// </summary>
        public byte PARAM_WR
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _PARAM_WR);
                if (Result < 0)
                {
                    throw new IOException("Cannot read PARAM_WR");
                }

                return (byte)Result;
            }
            set
            {
                // The parameter value must be written here before the PARAM_SET, AND or OR command
                // is issued. The command takes the value currently in this register.
                Result = PT_i2c_smbus_write_byte_data(Handle, _PARAM_WR, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write PARAM_WR");
                }

            }
        }
        /// <summary>
        /// Host to Si114x command register
        /// </summary>
        public byte COMMAND
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _COMMAND);
                if (Result < 0)
                {
                    throw new IOException("Cannot read COMMAND");
                }

                return (byte)Result;
            }
            set
            {
                // Writing this register starts a chip command directly, bypassing the Running
                // guard and response tracking in ExecuteCommand.
                Result = PT_i2c_smbus_write_byte_data(Handle, _COMMAND, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write COMMAND");
                }

            }
        }
        /// <summary>
        /// Si114x response register
        /// </summary>
        public byte RESPONSE
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _RESPONSE);
                if (Result < 0)
                {
                    throw new IOException("Cannot read RESPONSE");
                }

                return (byte)Result;
            }
            set
            {

                Result = PT_i2c_smbus_write_byte_data(Handle, _RESPONSE, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write RESPONSE");
                }

            }
        }
        /// <summary>
        /// Interrupt request status to determine which sensing processes generated interrupts, IRQ_STATUS contains the most recent status bits
        /// </summary>
        public byte IRQ_STATUS
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _IRQ_STATUS);
                if (Result < 0)
                {
                    throw new IOException("Cannot read IRQ_STATUS");
                }

                return (byte)Result;
            }
            set
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, _IRQ_STATUS, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write IRQ_STATUS");
                }

            }
        }
        /// <summary>
        /// Sensor data registers for ALS Sensor
        /// </summary>
        public UInt16 ALS_VIS_DATA
        {
            get
            {
                // The data registers are read live and never cached; each read is a 2-byte block
                // read, low byte first.
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _ALS_VIS_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read ALS_VIS_DATA");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _ALS_VIS_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write ALS_VIS_DATA");
                }

                Display("0x" + value.ToString("X4"), "ALS_VIS_DATA");
            }
        }
        /// <summary>
        /// Sensor data registers for ALS Sensor
        /// </summary>
        public UInt16 ALS_IR_DATA
        {
            get
            {
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _ALS_IR_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read ALS_IR_DATA");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }

            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _ALS_IR_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write ALS_IR_DATA");
                }

                Display("0x" + value.ToString("X4"), "ALS_IR_DATA");
            }
        }
        /// <summary>
        /// Sensor data registers for PS1 Sensor
        /// </summary>
        public UInt16 PS1_DATA
        {
            get
            {
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _PS1_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read PS1_DATA");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _PS1_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write PS1_DATA");
                }

                Display("0x" + value.ToString("X4"), "PS1_DATA");
            }
        }
        /// <summary>
        /// Sensor data registers for PS2 Sensor
        /// </summary>
        public UInt16 PS2_DATA
        {
            get
            {
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _PS2_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read PS2_DATA");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _PS2_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write PS2_DATA");
                }

                Display("0x" + value.ToString("X4"), "PS2_DATA");
            }
        }
        /// <summary>
        /// Sensor data registers for PS3 Sensor
        /// </summary>
        public UInt16 PS3_DATA
        {
            get
            {
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _PS3_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read PS3_DATA");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _PS3_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write PS3_DATA");
                }

                Display("0x" + value.ToString("X4"), "PS3_DATA");
            }
        }
        /// <summary>
        /// UV measurement data for UV capable device types
        /// </summary>
        public UInt16 UVINDEX
        {
            get
            {
                // UVINDEX and AUX_DATA share offsets 0x2C to 0x2D, so both properties read and
                // write the same two bytes.
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _UVINDEX0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read UVINDEX");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _UVINDEX0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write UVINDEX");
                }

                Display("0x" + value.ToString("X4"), "UVINDEX");
            }
        }
        /// <summary>
        /// Sensor data registers for AUX Vmon Sensor or VMON
        /// </summary>
        public UInt16 AUX_DATA
        {
            get
            {
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _AUX_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read AUX_DATA");
                }

                return (UInt16)(Values[0] + Values[1] * 256);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                Values[1] = (byte)(value / 256);
                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _AUX_DATA0, 0x02, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write AUX_DATA");
                }

                Display("0x" + value.ToString("X4"), "AUX_DATA");
            }
        }
        /// <summary>
        /// Used for debug of parameter reads.  Return similar response as Si114xParam_Query
        /// </summary>
        public byte PARAM_RD
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _PARAM_RD);
                if (Result < 0)
                {
                    throw new IOException("Cannot read PARAM_RD");
                }

                return (byte)Result;
            }
            set
            {
                Result = PT_i2c_smbus_write_byte_data(Handle, _PARAM_RD, value);
                if (Result < 0)
                {
                    throw new IOException("Cannot write PARAM_RD");
                }
            }
        }
        /// <summary>
        /// Contains the Si114x CHIP? status.  If SLEEP bit is asserted, no operations are currently being performed.  If RUNNING bit is asserted, one or more operations are presently active and not paused
        /// </summary>
        public byte CHIP_STAT
        {
            get
            {
                Result = PT_i2c_smbus_read_byte_data(Handle, _CHIP_STAT);
                if (Result < 0)
                {
                    throw new IOException("Cannot read CHIP_STAT");
                }

                return (byte)Result;
            }
        }
        /// <summary>
        /// Allows the measurements performed outside the defined ADCMUX values. Analog inputs to the ADC can be directly controlled.
        /// </summary>
        public UInt32 ANA_IN_KEY
        {
            get
            {
                Result = PT_i2c_smbus_read_i2c_block_data(Handle, _ANA_IN_KEY, 0x04, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot read ANA_IN_KEY");
                }

                // Little-endian 32-bit value. For example, bytes 01 02 03 04 give 0x04030201.
                return (UInt32)(Values[0] + ((UInt32)(Values[1])) * 256 + ((UInt32)(Values[2])) * 65536 + ((UInt32)(Values[3])) * 16777216);
            }
            set
            {
                Values[0] = (byte)(value % 256);
                // The shifts keep only the low 8 bits of each byte because of the byte cast.
                Values[1] = (byte)(value >> 8);
                Values[2] = (byte)(value >> 16);
                Values[3] = (byte)(value >> 24);

                Result = PT_i2c_smbus_write_i2c_block_data(Handle, _ANA_IN_KEY, 0x04, Values);
                if (Result < 0)
                {
                    throw new IOException("Cannot write ANA_IN_KEY");
                }

                Display("0x" + value.ToString("X8"), "ANA_IN_KEY");
            }
        }
        #endregion

        #region Parameter Access
        // Parameter Access
        // The protocol used to read and write parameter values is described in the Si114x_PGM_Toolkit User's Guide
        /// <summary>
        /// Get or set the CHLIST measurement sensing selection parameter.
        /// </summary>
        public byte CHLIST
        {
            get
            {
                return ParameterCache[_CHLIST];
            }
            set
            {
                UpdateParameterCacheValue(_CHLIST, value);
            }
        }
        /// <summary>
        /// Get or set the I2C_ADDR parameter.  THe parameter sets the I2C Slave address
        /// </summary>
        public byte I2C_ADDR
        {
            get
            {
                return ParameterCache[_I2C_ADDR];
            }
            set
            {
                UpdateParameterCacheValue(_I2C_ADDR, value);

            }
        }
        /// <summary>
        /// Configuration select bits for up to 3 LEDs driven by the Si114x device.
        /// </summary>
        public byte PSLED12_SELECT
        {
            get
            {
                return ParameterCache[_PSLED12_SELECT];
            }
            set
            {
                UpdateParameterCacheValue(_PSLED12_SELECT, value);
            }
        }
        /// <summary>
        /// Configuration select bits for up to 3 LEDs driven by the Si114x device.
        /// </summary>
        public byte PSLED3_SELECT
        {
            get
            {
                return ParameterCache[_PSLED3_SELECT];
            }
            set
            {
                UpdateParameterCacheValue(_PSLED3_SELECT, value);
            }
        }


        /// <summary>
        /// Selects the measurement value passed to the PS and ALS Encoding parameters.
        /// </summary>
        public byte PS_ENCODING
        {
            get
            {
                return ParameterCache[_PS_ENCODING];
            }
            set
            {
                UpdateParameterCacheValue(_PS_ENCODING, value);
            }
        }
        /// <summary>
        /// Selects the measurement value passed to the PS and ALS Encoding parameters.
        /// </summary>
        public byte ALS_ENCODING
        {
            get
            {
                return ParameterCache[_ALS_ENCODING];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_ENCODING, value);
            }
        }
        /// <summary>
        /// Sets the ADC Mux input select for the designated Measurement channel (PS1, PS2, or PS3) when Calibration is disabled, as it is by default.
        /// Si1141 and Si1142 only contain one PS channel and therefore one Measurement cahnnel value.
        /// </summary>
        public byte PS1_ADCMUX
        {
            get
            {
                return ParameterCache[_PS1_ADCMUX];
            }
            set
            {
                UpdateParameterCacheValue(_PS1_ADCMUX, value);
            }
        }
        /// <summary>
        /// Sets the ADC Mux input select for the designated Measurement channel (PS1, PS2, or PS3) when Calibration is disabled, as it is by default
        /// Si1141 and Si1142 only contain one PS channel and therefore one Measurement cahnnel value.
        /// </summary>
        public byte PS2_ADCMUX
        {
            get
            {
                return ParameterCache[_PS2_ADCMUX];
            }
            set
            {
                UpdateParameterCacheValue(_PS2_ADCMUX, value);
            }
        }
        /// <summary>
        /// Sets the ADC Mux input select for the designated Measurement channel (PS1, PS2, or PS3) when Calibration is disabled, as it is by default
        /// Si1141 and Si1142 only contain one PS channel and therefore one Measurement cahnnel value.
        /// </summary>
        public byte PS3_ADCMUX
        {
            get
            {
                return ParameterCache[_PS3_ADCMUX];
            }
            set
            {
                UpdateParameterCacheValue(_PS3_ADCMUX, value);
            }
        }
        /// <summary>
        /// ADC Counter field defines the multiple for the recovery period (time between PS ADC measurements) that is used to measure an output with the given ADC.
        /// </summary>
        public byte PS_ADC_COUNTER
        {
            get
            {
                return ParameterCache[_PS_ADC_COUNTER];
            }
            set
            {
                UpdateParameterCacheValue(_PS_ADC_COUNTER, value);
            }
        }
        /// <summary>
        /// Proximity sensor gain select for the device automatic gain control circuit.
        /// </summary>
        public byte PS_ADC_GAIN
        {
            get
            {
                return ParameterCache[_PS_ADC_GAIN];
            }
            set
            {
                UpdateParameterCacheValue(_PS_ADC_GAIN, value);
            }
        }
        /// <summary>
        /// Miscellaneous Proximity Detection control bits that select the normal measurement and ADC overflow range.  The proximity sensor always begins linear, continuous measurements.  If the value is measurnig more than 32767 and high range is required.  Linear range from 32768 to 63487
        /// </summary>
        public byte PS_ADC_MISC
        {
            get
            {
                return ParameterCache[_PS_ADC_MISC];
            }
            set
            {
                UpdateParameterCacheValue(_PS_ADC_MISC, value);
            }
        }
        /// <summary>
        /// Select an ADC input for daisy chained ALS IR value measurement.
        /// </summary>
        public byte ALS_IR_ADCMUX
        {
            get
            {
                return ParameterCache[_ALS_IR_ADCMUX];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_IR_ADCMUX, value);
            }
        }
        /// <summary>
        /// Select input to the device temperature sensor measurement
        /// </summary>
        public byte AUX_ADCMUX
        {
            get
            {
                return ParameterCache[_AUX_ADCMUX];
            }
            set
            {
                UpdateParameterCacheValue(_AUX_ADCMUX, value);
            }
        }
        /// <summary>
        /// ADC Counter field defines the multiple for the recovery period (time between ALS_VIS ADC measurements) that is used to measure an output with the given ADC.
        /// </summary>
        public byte ALS_VIS_ADC_COUNTER
        {
            get
            {
                return ParameterCache[_ALS_VIS_ADC_COUNTER];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_VIS_ADC_COUNTER, value);
            }
        }
        /// <summary>
        /// Determines the analog gain level used on the ALS_VIS channel
        /// </summary>
        public byte ALS_VIS_ADC_GAIN
        {
            get
            {
                return ParameterCache[_ALS_VIS_ADC_GAIN];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_VIS_ADC_GAIN, value);
            }
        }
        /// <summary>
        /// Selects nromal mode or higher range measurements.  Higher range divides the ALS_VIS and ALS_IR data by 32 to support much higher NORMAL measurements. This should only be used when the higher signal level would force an ADC saturation.  The proximity sensor always begins linear, continuous measurements.  If the value is measurnig more than 32767 and high range is required
        /// </summary>
        public byte  ALS_VIS_ADC_MISC
        {
            get
            {
                return ParameterCache[_ALS_VIS_ADC_MISC];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_VIS_ADC_MISC, value);
            }
        }
        /// <summary>
        /// ALS Hysteresis of _N_ indicates a change to the ALS ADC output code of _N_ before an ALS interrupt may be 
        /// generated. ALS Hysteresis of _2N_ indicates a change of the ALS ADC output code of _2N_ before an ALS interrupt
        /// may be generated.. The delta value is taken from the previous ADC code to the current value that is close to landing
        /// outside of the ALS interrupt thresholds.  These threhold are described at the ALS_HI_TH and ALS_LOW_TH Register fields
        /// </summary>
        public byte ALS_HYST
        {
            get
            {
                return ParameterCache[_ALS_HYST];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_HYST, value);
            }
        }

        /// <summary>
        /// PS Hysteresis of _N_ indicates a change to the PS ADC output code of _N_ before an ALS interrupt may be generated. PS Hysteresis of _2N_ indicates a change of the ALS ADC output code of _2N_ before an ALS interrupt may be generated. The delta value is taken from the previous ADC code to the current value that is close to landing outside of the ALS interrupt thresholds.  These thresholds are described at the ALS_HI_TH and ALS_LOW_TH register fields.  The ALS Hysterisis is applied to an output code from the ALS Decimation Filter.  This is a different technique from that for the PS Hysteresis setting. Note that the PS Hysteresis is applied after internal measurements from ALS_VIS and ALS_IR are encoded. 
        /// </summary>
        public byte PS_HYST
        {
            get
            {
                return ParameterCache[_PS_HYST];
            }
            set
            {
                UpdateParameterCacheValue(_PS_HYST, value);
            }
        }

        /// <summary>
        /// PS ALS Decimation Filter History depth determines the number of ALS data points used in the ALS decimation filter. An ALS history of zero means that the decimation filter is disabled. A history of 7 filters 8 sample measurements. N.B. All output codes will be truncated to an integer value.
        /// </summary>
        public byte PS_HISTORY
        {
            get
            {
                return ParameterCache[_PS_HISTORY];
            }
            set
            {
                UpdateParameterCacheValue(_PS_HISTORY, value);
            }
        }

        /// <summary>
        /// ALS_VIS ADC Decimation Filter History depth determines the number of ALS data points used in the ALS decimation filter. An ALS history of zero means that the decimation filter is disabled. A history of 7 filters 8 sample measurements. N.B. All output codes will be truncated to an integer value.
        /// </summary>
        public byte ALS_HISTORY
        {
            get
            {
                return ParameterCache[_ALS_HISTORY];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_HISTORY, value);
            }
        }

        /// <summary>
        /// Chip Input ADC Offset Setting.  Defined by the default DC saturation on ADC "rest environment."  Additionally specified by the Sensitvity Measure for reflection of object in Prox Application (i.e the proximity sensitivity)
        /// </summary>
        public byte ADC_OFFSET
        {
            get
            {
                return ParameterCache[_ADC_OFFSET];
            }
            set
            {
                UpdateParameterCacheValue(_ADC_OFFSET, value);
            }
        }

        /// <summary>
        /// Field defines the number of LED clocks used for measurement. Refer to Ambient Light and Proximity / Gesture Sensor Current Consumption for more information
        /// </summary>
        public byte LED_REC
        {
            get
            {
                return ParameterCache[_LED_REC];
            }
            set
            {
                UpdateParameterCacheValue(_LED_REC, value);
            }
        }
        /// <summary>
        /// ALS_IR ADC Counter field defines the multiple for the recovery period (time between ALS ADC measurements) that is used to measure an output with the given ADC.
        /// </summary>
        public byte ALS_IR_ADC_COUNTER
        {
            get
            {
                return ParameterCache[_ALS_IR_ADC_COUNTER];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_IR_ADC_COUNTER, value);
            }
        }
        /// <summary>
        /// Controls the analog gain of the ALS_IR ADC for over 8x range in analog value. IR sources at room temperatures and above lamps require a significantly larger dynamic range. Below 350 C, lower level signals are to be seen.
        /// </summary>
        public byte ALS_IR_ADC_GAIN
        {
            get
            {
                return ParameterCache[_ALS_IR_ADC_GAIN];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_IR_ADC_GAIN, value);
            }
        }
        /// <summary>
        /// Controls the normal and high signal scale of the ALS_IR ADC.
        /// </summary>
        public byte  ALS_IR_ADC_MISC
        {
            get
            {
                return ParameterCache[_ALS_IR_ADC_MISC];
            }
            set
            {
                UpdateParameterCacheValue(_ALS_IR_ADC_MISC, value);
            }
        }
        #endregion
        #region Commands
        
        #region Basic Commands
        private void ExecuteCommand(byte Command)
        {
            // Once an AUTO command has run, every command except a pause is refused. This includes
            // parameter reads and writes, until PS_PAUSE, ALS_PAUSE, PSALS_PAUSE or RESET clears
            // Running.
            if (Running)
            {
                throw new IOException("Cannot execute command while running");
            }


            // LastCommand is recorded before the write, so the PAUSE guards see the attempted
            // command even if it then fails or times out.
            COMMAND = LastCommand = Command;
            // wait for the response to change, up to 100 reads
            for (int Index = 0; Index < 100; Index++)
            {
                if (RESPONSE != LastResponse)
                {
                    break;
                }
            }
            // One more read after the 100 polls decides the timeout, so a change on that read
            // still counts as success.
            if (RESPONSE == LastResponse)
            {
                throw new IOException( "Command timeout");
            }
            
            LastResponse = RESPONSE;

            // PS_AUTO, ALS_AUTO and PSALS_AUTO start autonomous measurements
            if ((Command == _PS_AUTO)
                || (Command == _ALS_AUTO)
                || (Command == _PSALS_AUTO))
            {
                Running = true;
            }
            // Bit 0x80 of the response marks an error. A NOP is written to the chip before the
            // exception is thrown.
            if ((LastResponse & ERROR) != 0)
            {
                COMMAND = _NOP;
                throw new IOException("Command error");
            }

        }

        /// <summary>
        /// Request a parameter value.
        /// </summary>
        /// <param name="Parameter">Any available parameter enquiry</param>
        public void PARAM_QUERY( byte Parameter)
        {
            // The opcode is ORed with the parameter index. For example, querying CHLIST (0x01)
            // sends 0x81.
            ExecuteCommand((byte)(_PARAM_QUERY | Parameter));
            // The queried value is stored into the cache, so a query also refreshes that cache
            // slot.
            ParameterCache[Parameter] = LastParamRead = PARAM_RD;
        }

        /// <summary>
        /// Set a parameter value.
        /// </summary>
        /// <param name="Parameter">Parameter to set in Si114x</param>
        /// <param name="Value">Value to set.</param>
        public void PARAM_SET(byte Parameter, byte Value)
        {
            // PARAM_WR must hold the value before the command is written; the chip applies
            // whatever it contains.
            PARAM_WR = LastParamWrite = Value;
            ExecuteCommand((byte)(_PARAM_SET | Parameter));
            // The value read back is kept in LastParamRead but not stored in ParameterCache.
            // Callers such as UpdateParameterCacheValue and RestoreDeviceFromCache keep the cache
            // themselves.
            LastParamRead = PARAM_RD;
        }
        /// <summary>
        /// And a parameter value.
        /// </summary>
        /// <param name="Parameter">Parameter to <b>&amp;</b> in the Si114x</param>
        /// <param name="Value">_Value to AND with Parameter.</param>
        public void PARAM_AND(byte Parameter, byte Value)
        {
            PARAM_WR = LastParamWrite = Value;
            ExecuteCommand((byte)(_PARAM_AND | Parameter));
            // AND and OR store the chip's resulting value, so the cache matches the device after
            // the operation.
            ParameterCache[Parameter] = LastParamRead = PARAM_RD;
        }
        /// <summary>
        /// Or a parameter value.
        /// </summary>
        /// <param name="Parameter">_Parameter to <b>|</b> in the Si114x</param>
        /// <param name="Value">_Value to OR with Parameter.</param>
        public void PARAM_OR(byte Parameter, byte Value)
        {
            PARAM_WR = LastParamWrite = Value;
            ExecuteCommand((byte)(_PARAM_OR | Parameter));
            ParameterCache[Parameter] = LastParamRead = PARAM_RD;
        }
        #endregion
        #region Device Commands
        /// <summary>
        /// Do nothing. Returns the value of the REG_RESPONSE register. This command does not update the REG_RESPONSE register. This command can be used to check the response register state.
        /// </summary>
        public void NOP()
        {
            
            // preset the last response so that the response read after the command is seen as changed
            LastResponse = 1;

            ExecuteCommand(_NOP);
            Display("", "NOP");
        }
        /// <summary>
        /// This command causes a system reset. After 15 ms of this command being asserted, the Si114x will be back to
        /// its initial POR state. Note that the host device must negate the reset command (by loading the command
        /// register with something different than 0x01) before attempting to communicate with the Si114x.
        /// </summary>
        public void RESET()
        {
            // Running is cleared first so the Running guard in ExecuteCommand accepts the reset
            // even during a measurement loop. LastResponse = 1 makes a response of 0 count as a
            // change.
            Running = false;
            LastResponse = 1;
            ExecuteCommand(_RESET);
            // The 25 ms wait exceeds the 15 ms reset time stated above, so the reload that follows
            // reads post-reset values.
            Thread.Sleep(25);
            // The reload leaves the cache at the chip's power-on values, and isDeviceCurrent is
            // set to true.
            UpdateCache();
            Display("", "RESET");
        }
        /// <summary>
        /// Changes the I2C address of the Si114x without a power cycle. After this command has been sent, the host
        /// must change the I2c address settings to communicate with the Si114x.
        /// </summary>
        public void BUSADDR()
        {
            ExecuteCommand(_BUSADDR);
            Display("", "BUSADDR");
        }
        /// <summary>
        /// Forces the Si114x to take data from only the sensors that are enabled (EN_PS1, EN_PS2, EN_PS3,
        /// EN_ALS_VIS, EN_ALS_IR) in the CHLIST parameter register. This command should not be used when the Si114x
        /// is running.
        /// </summary>
        public void PS_FORCE()
        {
            ExecuteCommand(_PS_FORCE);
            Display("", "PS_FORCE");
        }

        /// <summary>
        /// Forces the Si114x to take data from only the ALS sensors (i.e ALS_VIS, and ALS_IR) and no proximity 
        /// measurements in the CHLIST parameter register. This command should not be used when the Si114x IC
        /// is running.
        /// </summary>
        public void ALS_FORCE()
        {
            ExecuteCommand(_ALS_FORCE);
            Display("", "ALS_FORCE");
        }
        /// <summary>
        /// Forces the Si114x to take data from ALL available sensors to sense, except for the Proximity
        /// sensors in the CHLIST parameter register. This command should not be used when the Si114x
        /// is running.
        /// </summary>
        public void PSALS_FORCE()
        {
            ExecuteCommand(_PSALS_FORCE);
            Display("", "PSALS_FORCE");
        }
        /// <summary>
        /// Pauses / Suspends PS data on the PS channels. 
        /// </summary>
        public void PS_PAUSE()
        {
            // A pause is accepted only if the last command issued was the matching AUTO command.
            // Any command issued in between, even one that failed, makes the pause throw.
            if (LastCommand != _PS_AUTO)
            {
                throw new IOException("Invalid PS_PAUSE Command");
            }
            // Running is cleared before the command so the guard in ExecuteCommand lets the pause
            // through. If the pause then fails, Running stays false.
            Running = false;

            ExecuteCommand(_PS_PAUSE);
            Display("", "PS_PAUSE");
        }
        /// <summary>
        /// Pauses / Suspends ALS data on the PS channels. 
        /// </summary>
        public void ALS_PAUSE()
        {
            if (LastCommand != _ALS_AUTO)
            {
                throw new IOException("Invalid ALS_PAUSE Command");
            }
            Running = false;

            ExecuteCommand(_ALS_PAUSE);
            Display("", "ALS_PAUSE");
        }
        /// <summary>
        /// Pauses / Suspends ALL ALS and PS data on the PS channels. 
        /// </summary>
        public void PSALS_PAUSE()
        {
            if (LastCommand != _PSALS_AUTO)
            {
                throw new IOException("Invalid PSALS_PAUSE Command");
            }
            Running = false;
            ExecuteCommand(_PSALS_PAUSE);
            Display("", "PSALS_PAUSE");
        }
        /// <summary>
        /// This command starts an autonomous data acquisition loop for the PS Inputs.
        /// </summary>
        public void PS_AUTO()
        {
            // After success, Running is true and all further commands except a pause are refused.
            ExecuteCommand(_PS_AUTO);
            Display("", "PS_AUTO");
        }
        /// <summary>
        /// This command starts an autonomous data acquisition loop for the ALS Inputs.
        /// </summary>
        public void ALS_AUTO()
        {
            ExecuteCommand(_ALS_AUTO);
            Display("", "ALS_AUTO");
        }
        /// <summary>
        /// This command starts an autonomous data acquisition loop for ALL Proximity and
        /// Ambient Light sensor.
        /// </summary>
        public void PSALS_AUTO()
        {
            ExecuteCommand(_PSALS_AUTO);
            Display("", "PSALS_AUTO");
        }
        #endregion
        #endregion

        #region Debug Display
        /// <summary>
        /// General Command Output between Si114x and the PC.  Interface PC Command Prompt or Calling Form
        /// </summary>
        /// <param name="Text">text to write</param>
        public delegate void WrLine(string Text);
        private WrLine WriteLine;
        /// <summary>
        /// Used to enable debug display.
        /// </summary>
        /// <param name="WriteLine">Write Line Command from Si114x Toolkit Cmd Interface</param>
        public void StartOutput(WrLine WriteLine)
        {
            this.WriteLine = WriteLine;
        }
        /// <summary>
        /// Used to disable debug display.
        /// </summary>
        public void StopOutput()
        {
            WriteLine = null;
        }

        private void Display(string Value, string Name)
        {
            if (WriteLine != null)
            {
                // The value is right-aligned in 8 columns, for example "    0x2D : CHLIST".
                WriteLine(String.Format("{0,8} : {1}", Value, Name));
            }
        }
        private void DisplayParameter(byte Parameter, byte Value)
        {
            string Name;

            switch (Parameter)
            {
                case _I2C_ADDR: Name = "I2C_ADDR"; break;
                case _CHLIST: Name = "CHLIST"; break;
                case _PSLED12_SELECT: Name = "PSLED12_SELECT"; break;
                case _PSLED3_SELECT: Name = "PSLED3_SELECT"; break;
                case _PS_ENCODING: Name = "PS_ENCODING"; break;
                case _ALS_ENCODING: Name = "ALS_ENCODING"; break;
                case _PS1_ADCMUX: Name = "PS1_ADCMUX"; break;
                case _PS2_ADCMUX: Name = "PS2_ADCMUX"; break;
                case _PS3_ADCMUX: Name = "PS3_ADCMUX"; break;
                case _PS_ADC_COUNTER: Name = "PS_ADC_COUNTER"; break;
                case _PS_ADC_GAIN: Name = "PS_ADC_GAIN"; break;
                case _PS_ADC_MISC: Name = "PS_ADC_MISC"; break;
                case _ALS_IR_ADCMUX: Name = "ALS_IR_ADCMUX"; break;
                case _AUX_ADCMUX: Name = "AUX_ADCMUX"; break;
                case _ALS_VIS_ADC_COUNTER: Name = "ALS_VIS_ADC_COUNTER"; break;
                case _ALS_VIS_ADC_GAIN: Name = "ALS_VIS_ADC_GAIN"; break;
                case _ALS_VIS_ADC_MISC: Name = "ALS_VIS_ADC_MISC"; break;
                case _ALS_HYST: Name = "ALS_HYST"; break;
                case _PS_HYST: Name = "PS_HYST"; break;
                case _PS_HISTORY: Name = "PS_HISTORY"; break;
                case _ALS_HISTORY: Name = "ALS_HISTORY"; break;
                case _ADC_OFFSET: Name = "ADC_OFFSET"; break;

                case _LED_REC: Name = "LED_REC"; break;
                case _ALS_IR_ADC_COUNTER: Name = "ALS_IR_ADC_COUNTER"; break;
                case _ALS_IR_ADC_GAIN: Name = "ALS_IR_ADC_GAIN"; break;
                case _ALS_IR_ADC_MISC: Name = "ALS_IR_ADC_MISC"; break;
                // An index with no name here, such as 0x1B, is still shown, labelled "?".
                default: Name = "?"; break;
            }
            Display("0x" + Value.ToString("X2"), Name);
        }
        #endregion
        #region Interrupts
        /// <summary>
        /// The Delegate object used to reference interrupt handling
        /// </summary>
        public delegate void IntHdr(IRQ_SAMPLE Sample);
        /// <summary>
        /// Reference to interrupt handling
        /// </summary>
        private IntHdr InterruptHandler;
        /// <summary>
        /// Callback reference to iterrupt thread method.
        /// </summary>
        private Thread Interrupt;
        /// <summary>
        /// Starts application interupt thread.  Attaches an application interrupt _IntHdr_ delegate object reference
        /// Spawns a new interrupt thread object that polls the sample queue and handles entries as they are available.
        /// </summary>
        /// <param name="Handler"></param>
        public void StartInterrupts(IntHdr Handler)
        {
            // A second call while a handler is attached is ignored, so only one polling thread
            // exists at a time.
            if (InterruptHandler == null)
            {
                InterruptHandler = Handler;
                Interrupt = new Thread(new ThreadStart(InterruptThread));
                Interrupt.Start();
            }
        }
        /// <summary>
        /// Stops the si114x interrupt thread object, and relinguishes the application supplied _IntHdr_ object associated
        /// with the si114x open chanel sample interrupt event handling.
        /// Once returned from, no further samples will be processed.
        /// </summary>
        public void StopInterrupts()
        {
            if (InterruptHandler != null)
            {
                // Clearing the handler is what ends the polling loop. Join then blocks the caller
                // until the thread has left that loop.
                InterruptHandler = null;
                Interrupt.Join();
            }

        }
        // This the callback thread method that is invoked by the instantiated thread object upon start.
        private void InterruptThread()
        {
            // One sample object is reused for every pop, so a handler that keeps a sample must
            // copy its fields before returning.
            IRQ_SAMPLE sample = new IRQ_SAMPLE();
            
            while (InterruptHandler != null)
            {
                // Get the next entry from the queue
                while (PT_si114x_irq_queue_pop(Handle, sample) == NO_ERROR)
                {
                    // StopInterrupts may clear the handler at any time, so it is read once here. A
                    // sample popped after that is dropped.
                    InterruptHandler?.Invoke(sample);
                }
                // Give up timeslice
                Thread.Sleep(0);
            }
        }
        #endregion
    }
}
