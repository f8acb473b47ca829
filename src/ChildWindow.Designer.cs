namespace VisaViewer
{
    public partial class ChildWindow
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader ColumnEvent;
        private System.Windows.Forms.ColumnHeader ColumnDistance;
        private System.Windows.Forms.ColumnHeader ColumnAttenuation;
        private System.Windows.Forms.ColumnHeader ColumnSlope;
        private System.Windows.Forms.ColumnHeader Reflectance;
        private System.Windows.Forms.ColumnHeader ColumnComment;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.ToolStripStatusLabel LRegim;
        private System.Windows.Forms.StatusStrip StatusPanel;
        private System.Windows.Forms.ToolStripProgressBar ProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel LCursorA;
        private System.Windows.Forms.ToolStripStatusLabel LCursorB;
        private System.Windows.Forms.ToolStripStatusLabel A;
        private System.Windows.Forms.ToolStripStatusLabel B;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bDelete;
        private System.Windows.Forms.DataGridView Table1;
        private System.Windows.Forms.DataGridViewImageColumn CEvent;
        private System.Windows.Forms.DataGridViewTextBoxColumn CEPT;
        private System.Windows.Forms.DataGridViewTextBoxColumn CEventLoss;
        private System.Windows.Forms.DataGridViewTextBoxColumn CAttCoeff;
        private System.Windows.Forms.DataGridViewTextBoxColumn CERef;
        private System.Windows.Forms.DataGridViewTextBoxColumn CComment;
        private System.Windows.Forms.Button bAddEvent;
        private System.Windows.Forms.Button bEventType;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    iau();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
