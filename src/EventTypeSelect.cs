/*
 * Lets the user choose between a non-reflective and a reflective event type. The constructor
 * preselects a radio button from evType, and after the form closes p_selectedEvent reports the
 * choice. OK and Cancel both only close the form; Cancel first sets cancelSelect, so the property
 * ignores the radio buttons.
 */
namespace VisaViewer
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class EventTypeSelect : Form
    {
        /// <summary>
        /// Set only by Cancel. Closing the window any other way leaves it false, so the radio
        /// buttons decide the result.
        /// </summary>
        private bool cancelSelect;
        private Container components;
        private GroupBox grBox1;
        private Button bOK;
        private Button bCancel;
        private RadioButton rBRef;
        private RadioButton rBNon;

        /// <summary>
        /// An evType of 0 preselects non-reflective, and any other value preselects reflective.
        /// </summary>
        public EventTypeSelect(byte evType)
        {
            this.cancelSelect = false;
            this.InitializeComponent();
            if (evType == 0)
            {
                this.rBNon.Checked = true;
            }
            else
            {
                this.rBRef.Checked = true;
            }
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            this.cancelSelect = true;
            base.Close();
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void EventTypeSelect_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Disposes components when it has been set; called only from Dispose(true).
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.bOK = new Button();
            this.bCancel = new Button();
            this.grBox1 = new GroupBox();
            this.rBRef = new RadioButton();
            this.rBNon = new RadioButton();
            this.grBox1.SuspendLayout();
            base.SuspendLayout();
            this.bOK.Location = new Point(34, 160);
            this.bOK.Name = "bOK";
            this.bOK.Size = new Size(75, 23);
            this.bOK.TabIndex = 0;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new EventHandler(this.bOK_Click);
            this.bCancel.Location = new Point(174, 160);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new Size(75, 23);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new EventHandler(this.bCancel_Click);
            this.grBox1.Controls.Add(this.rBRef);
            this.grBox1.Controls.Add(this.rBNon);
            this.grBox1.Location = new Point(34, 23);
            this.grBox1.Name = "grBox1";
            this.grBox1.Size = new Size(215, 104);
            this.grBox1.TabIndex = 2;
            this.grBox1.TabStop = false;
            this.grBox1.Text = "Event Type";
            this.rBRef.AutoSize = true;
            this.rBRef.Location = new Point(22, 57);
            this.rBRef.Name = "rBRef";
            this.rBRef.Size = new Size(103, 17);
            this.rBRef.TabIndex = 1;
            this.rBRef.Text = "Reflective event";
            this.rBRef.UseVisualStyleBackColor = true;
            this.rBNon.AutoSize = true;
            this.rBNon.Location = new Point(23, 21);
            this.rBNon.Name = "rBNon";
            this.rBNon.Size = new Size(121, 17);
            this.rBNon.TabIndex = 0;
            this.rBNon.TabStop = true;
            this.rBNon.Text = "Non-reflective event";
            this.rBNon.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(284, 216);
            base.Controls.Add(this.grBox1);
            base.Controls.Add(this.bCancel);
            base.Controls.Add(this.bOK);
            base.Name = "EventTypeSelect";
            this.Text = "Select Event Type";
            base.FormClosing += new FormClosingEventHandler(this.EventTypeSelect_FormClosing);
            this.grBox1.ResumeLayout(false);
            this.grBox1.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// On true, the return inside try skips the final line, but the finally block still calls
        /// base.Dispose(true), so the base is disposed once either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        /// <summary>
        /// Returns 3 after Cancel whatever is checked; otherwise 0 for non-reflective and 1 for
        /// reflective.
        /// </summary>
        public byte p_selectedEvent
        {
            get
            {
                if (this.cancelSelect)
                {
                    return 3;
                }
                if (this.rBNon.Checked)
                {
                    return 0;
                }
                return 1;
            }
        }
    }
}
