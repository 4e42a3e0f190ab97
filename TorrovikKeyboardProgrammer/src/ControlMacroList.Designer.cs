namespace Torrovik.Keyboard.Programmer
{
    partial class ControlMacroList
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeaderLoc = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderKey = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMacro = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderLoc,
            this.columnHeaderKey,
            this.columnHeaderMacro});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(276, 332);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderLoc
            // 
            this.columnHeaderLoc.Text = "Location";
            // 
            // columnHeaderKey
            // 
            this.columnHeaderKey.Text = "Key";
            this.columnHeaderKey.Width = 80;
            // 
            // columnHeaderMacro
            // 
            this.columnHeaderMacro.Text = "Macro";
            this.columnHeaderMacro.Width = 120;
            // 
            // ControlMacroList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView1);
            this.Name = "ControlMacroList";
            this.Size = new System.Drawing.Size(276, 332);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeaderKey;
        private System.Windows.Forms.ColumnHeader columnHeaderMacro;
        private System.Windows.Forms.ColumnHeader columnHeaderLoc;
    }
}
