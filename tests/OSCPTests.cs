/*
 * Drives the OSCP main window on handle 0 through its combo boxes and checks the device's
 * MEAS_RATE register directly with the toolkit calls from DriverTests. Show resets the device and
 * seeds MEAS_RATE before building the window. It then pumps messages so the Shown handler and the
 * combo boxes' posted updates have run. The first OSCP_ComboBox found is the MEAS_RATE box and the
 * last is the gain box, in the order Form1 adds them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OSCP;
using Valmerix.Si114x.PT;
using Xunit;

namespace Tests
{
    // The OSCP main window as Main builds it, on handle 0 of the device stand-in, under Xvfb.
    public class OSCPTests
    {
        /// <summary>
        /// The MEAS_RATE register offset, used directly with the toolkit calls.
        /// </summary>
        const byte MEAS_RATE = 0x08;

        // Shows a new main window on a chip at power-on with the given MEAS_RATE.
        static Form1 Show(byte measRate = 0)
        {
            DriverTests.PT_i2c_smbus_write_byte_data(0, 0x18, Si114x._RESET);
            DriverTests.PT_i2c_smbus_write_byte_data(0, MEAS_RATE, measRate);
            Form1 form = new Form1();
            form.Show();
            // The first pass runs Form1_Shown; the second runs the display updates the boxes post
            // with BeginInvoke.
            Application.DoEvents();
            Application.DoEvents();
            return form;
        }

        static OSCP_ComboBox MeasRate(Form1 form)
        {
            return form.Controls.OfType<OSCP_ComboBox>().First();
        }

        static string Output(Form1 form)
        {
            return form.Controls.OfType<TextBox>().Single().Text;
        }

        [Fact]
        public void PickingAPresetWritesItsByteAndLogsIt()
        {
            using (Form1 form = Show())
            {
                // Index 2 is "20 ms", and index 3 of the gain box is "Gain / 8". The log must end
                // with both writes, MEAS_RATE_20MS being 0x94.
                MeasRate(form).SelectedIndex = 2;
                form.Controls.OfType<OSCP_ComboBox>().Last().SelectedIndex = 3;

                Assert.Equal(Si114x.MEAS_RATE_20MS, DriverTests.PT_i2c_smbus_read_byte_data(0, MEAS_RATE));
                Assert.EndsWith("    0x94 : MEAS_RATE\n    0x03 : PS_ADC_GAIN\n", Output(form));
            }
        }

        /// <summary>
        /// Hex is accepted with or without "0x" and in either case. "1FF" is too large for a byte
        /// and ends up written and shown as 0x00.
        /// </summary>
        [Theory]
        [InlineData("0x1F", 0x1F, "0x1F")]
        [InlineData("1f", 0x1F, "0x1F")]
        [InlineData("1FF", 0x00, "0x00")]
        public void RegisterValueEntryIsWrittenOnLeave(string typed, byte written, string shown)
        {
            using (Form1 form = Show())
            {
                OSCP_ComboBox comboBox = MeasRate(form);
                comboBox.Focus();
                comboBox.SelectedItem = "Register Value...";
                Application.DoEvents();
                // Choosing the entry shows the register's current value as hex, read through the
                // box's GetRegisterValue delegate.
                Assert.Equal("0x00", comboBox.Text);

                comboBox.Text = typed;
                // Moving focus away makes the combo box leave, which commits the typed value.
                form.Controls.OfType<TextBox>().Single().Focus();
                Application.DoEvents();

                Assert.Equal(written, DriverTests.PT_i2c_smbus_read_byte_data(0, MEAS_RATE));
                Assert.Equal(shown, comboBox.Text);
            }
        }

        [Fact]
        public void ShownWindowShowsTheChipValuesAsPresetOrHex()
        {
            // 0x55 matches no preset, so the box shows it as hex. Setting a preset's value shows
            // the preset's name instead.
            using (Form1 form = Show(0x55))
            {
                Assert.Equal(ComboBoxStyle.DropDown, MeasRate(form).DropDownStyle);
                Assert.Equal("0x55", MeasRate(form).Text);
                Assert.Equal("Gain / 1", form.Controls.OfType<OSCP_ComboBox>().Last().Text);

                MeasRate(form).Value = Si114x.MEAS_RATE_496MS;
                Assert.Equal("496 ms", MeasRate(form).Text);
            }
        }

        [Fact]
        public void EnterMovesTheFocusToTheNextControl()
        {
            using (Form1 form = Show())
            {
                OSCP_ComboBox comboBox = MeasRate(form);
                comboBox.Focus();
                Application.DoEvents();

                // The key as Windows Forms raises it on the focused control.
                typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(comboBox, new object[] { new KeyEventArgs(Keys.Enter) });

                // Enter must move focus to the gain box, the next control in the order Form1 adds
                // them.
                Assert.Same(form.Controls.OfType<OSCP_ComboBox>().Last(), form.ActiveControl);
            }
        }
    }
}
