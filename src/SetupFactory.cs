/*
 * A small fixed-size setup dialog with an update-software button, a Number button and a six-digit
 * masked entry box. The constructor and SetItemsEnable both map an enable flag and a mode byte
 * onto which controls accept input. GetNumber reads the entered digits as an unsigned integer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

namespace VisaViewer
{
	public class SetupFactory : System.Windows.Forms.Form
	{
		public Button ChangeSoft;
		public Button Number;
		public MaskedTextBox maskedTextNumber;

		private System.ComponentModel.Container components = null;

		public SetupFactory(bool ena,byte mode)
		{
			InitializeComponent();
			if(ena==false)
			{
				ChangeSoft.Enabled=false;
				Number.Enabled=false;
				maskedTextNumber.Enabled=false;
			}
			else
			{
				// Any mode other than 2 keeps the designer defaults: ChangeSoft enabled, Number
				// and its box disabled.
				if(mode==2)
				{
					Number.Enabled=true;
					maskedTextNumber.Enabled=true;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ChangeSoft = new System.Windows.Forms.Button();
			this.Number = new System.Windows.Forms.Button();
			this.maskedTextNumber = new System.Windows.Forms.MaskedTextBox();
			this.SuspendLayout();
			// 
			// ChangeSoft
			// 
			this.ChangeSoft.Location = new System.Drawing.Point(9, 13);
			this.ChangeSoft.Margin = new System.Windows.Forms.Padding(2);
			this.ChangeSoft.Name = "ChangeSoft";
			this.ChangeSoft.Size = new System.Drawing.Size(154, 32);
			this.ChangeSoft.TabIndex = 0;
			this.ChangeSoft.Text = "Update software";
			this.ChangeSoft.UseVisualStyleBackColor = true;
			// 
			// Number
			// 
			this.Number.Enabled = false;
			this.Number.Location = new System.Drawing.Point(8, 61);
			this.Number.Margin = new System.Windows.Forms.Padding(2);
			this.Number.Name = "Number";
			this.Number.Size = new System.Drawing.Size(68, 28);
			this.Number.TabIndex = 1;
			this.Number.Text = "Number";
			this.Number.UseVisualStyleBackColor = true;
			// 
			// maskedTextNumber
			// 
			this.maskedTextNumber.AsciiOnly = true;
			this.maskedTextNumber.BeepOnError = true;
			this.maskedTextNumber.Culture = new System.Globalization.CultureInfo("");
			this.maskedTextNumber.Enabled = false;
			this.maskedTextNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.maskedTextNumber.Location = new System.Drawing.Point(86, 64);
			this.maskedTextNumber.Margin = new System.Windows.Forms.Padding(2);
			this.maskedTextNumber.Mask = "000000";
			this.maskedTextNumber.Name = "maskedTextNumber";
			this.maskedTextNumber.PromptChar = ' ';
			this.maskedTextNumber.Size = new System.Drawing.Size(78, 23);
			this.maskedTextNumber.TabIndex = 2;
			this.maskedTextNumber.Text = "000000";
			// 
			// SetupFactory
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(170, 107);
			this.Controls.Add(this.maskedTextNumber);
			this.Controls.Add(this.Number);
			this.Controls.Add(this.ChangeSoft);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupFactory";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Setup";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
		/// <summary>
		/// Unlike the constructor, this sets all three controls explicitly, so repeated calls can
		/// switch between states.
		/// </summary>
		public void SetItemsEnable(bool ena,byte mode)
		{
			if(ena==false)
			{
				ChangeSoft.Enabled=false;
				Number.Enabled=false;
				maskedTextNumber.Enabled=false;
			}
			else
			{
				if(mode==2)
				{
					ChangeSoft.Enabled=true;
					Number.Enabled=true;
					maskedTextNumber.Enabled=true;
				}
				else
				{
					ChangeSoft.Enabled=true;
					Number.Enabled=false;
					maskedTextNumber.Enabled=false;
				}
			}
		}

		public object ChageSoftButton()
		{
			return ChangeSoft;
		}

		public object NumberButton()
		{
			return Number;
		}

		public uint GetNumber()
		{
			// The all-digit mask makes the text numeric, so "001234" yields 1234.
			return Convert.ToUInt32(this.maskedTextNumber.Text);
		}
	}
}
