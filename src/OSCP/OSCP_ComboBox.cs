/*
 * A drop-down list that maps each list index to a byte in discreteValues and passes that byte to
 * ValueUpdated_Event when the user picks an entry. Picking the item "Register Value..." makes the
 * box editable and shows the current register value, read from GetRegisterValueFunction, as "0x"
 * plus two hex digits. When focus leaves the box, the typed text is parsed as hex and passed on,
 * or replaced by the register value if it does not parse. The Value setter works the other way: it
 * selects the matching index or falls back to the free-entry item. Enter moves focus to the next
 * control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using System.Globalization;

namespace OSCP
{
    public class OSCP_ComboBox : ComboBox
    {
        private IContainer components = null;

        /// <summary>
        /// GetRegisterValueFunction must be assigned before "Register Value..." is chosen or before
        /// typed text fails to parse, since both paths call it.
        /// </summary>
        public delegate byte GetRegisterValue();    // return the value of the register mapped to this combo box
        private delegate void comboBox_EventDelegate(byte value);

        public delegate void ValueUpdated_Delegate(byte value); // this control has updated the underlying register

        public GetRegisterValue GetRegisterValueFunction;
        public event ValueUpdated_Delegate ValueUpdated_Event;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public OSCP_ComboBox()
            : base()
        {
            InitializeComponent();

            // The box starts as a fixed list and is editable only while "Register Value..." is
            // selected.
            this.DropDownStyle = ComboBoxStyle.DropDownList;

            this.SelectedIndexChanged += new EventHandler(OSCP_ComboBox_SelectedIndexChanged);
            this.Leave += new EventHandler(OSCP_ComboBox_Leave);
            this.KeyUp += new KeyEventHandler(OSCP_ComboBox_KeyUp);
        }

        public void comboBox_DisplayRegisterValue(byte register_value)
        {
            this.Text = "0x" + register_value.ToString("X2");
        }

        private void OSCP_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedIndexChanged();
        }

        public void OnSelectedIndexChanged()
        {
            // Only an item with exactly this text switches to free entry; every other item is
            // looked up by its index, so the item list and discreteValues must line up index for
            // index.
            if (this.SelectedItem.ToString() == "Register Value...")
            {
                this.DropDownStyle = ComboBoxStyle.DropDown;

                // The register value is read now, but the text update is posted, so it runs after
                // this handler and the style change have returned.
                this.BeginInvoke(new comboBox_EventDelegate(comboBox_DisplayRegisterValue),
                    GetRegisterValueFunction());
            }
            else
            {
                this.DropDownStyle = ComboBoxStyle.DropDownList;

                ValueUpdated_Event(GetRegValueFromIndex(this.SelectedIndex));
            }
        }

        public byte[] discreteValues = null;
        private byte GetRegValueFromIndex(int Index) {
            // An index past the end throws; with three discrete values, index 3 throws.
            if (Index > (discreteValues.Length - 1))
            {
                throw new Exception("Invalid ComboBox index");
            }

            return discreteValues[Index];
        }

        private void OSCP_ComboBox_Leave(object sender, EventArgs e)
        {
            String CmdString = "";
            ComboBox comboBox = (ComboBox)sender;
            // Only free-entry mode needs parsing; in list mode the selection has already passed
            // its value on.
            if (comboBox.DropDownStyle == ComboBoxStyle.DropDown)
            {                
                // remove "0x" prefix
                if (comboBox.Text.StartsWith("0x"))
                {
                    CmdString = comboBox.Text.Substring(2);
                }
                else
                {
                    CmdString = comboBox.Text;
                }

                // attempt to convert to a byte
                byte byte_value;
                // With the prefix removed, "0x1F" parses as 0x1F. "1FF" does not fit in a byte, so
                // it fails and the text reverts to the register value.
                if (byte.TryParse(CmdString,
                    NumberStyles.HexNumber,
                    null,
                    out byte_value))
                {
                    ValueUpdated_Event(byte_value);

                    // Rewrites the text in the same form used elsewhere, so typing "a" shows
                    // "0x0A".
                    comboBox_DisplayRegisterValue(byte_value);
                }
                else
                {
                    comboBox_DisplayRegisterValue(GetRegisterValueFunction());
                }
            }
        }

        public byte Value
        {
            set
            {
                // determine if this value matches any of the predefined enumerations
                bool FoundFlag = false;
                // If discreteValues holds the same byte twice, the first matching index is the one
                // selected.
                for (int i = 0; i < discreteValues.Length; i++)
                {
                    if (discreteValues[i] == value)
                    {
                        this.SelectedIndex = i;
                        FoundFlag = true;
                        break;
                    }
                }

                if (!FoundFlag)
                {
                    // the value didn't match, try to show the value in the drop down
                    this.SelectedItem = "Register Value...";
                    // Selecting the free-entry item fires the index-change handler, which posts a
                    // display of the register value; this post is queued after that one, so the
                    // passed value is what ends up shown.
                    this.BeginInvoke(new comboBox_EventDelegate(comboBox_DisplayRegisterValue), value);
                }

                ValueUpdated_Event(value);
            }
        }

        private void OSCP_ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                Form1 form = (Form1)this.FindForm();

                
                e.SuppressKeyPress = true;  // eat this event so it doesn't get passed further
                // Moves focus forward in tab order from the form's active control, wrapping at the
                // end.
                this.Parent.SelectNextControl(form.ActiveControl, true, true, true, true);
            }
        }
    }
}
