namespace Torrovik.Keyboard.Programmer
{
    partial class Form1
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
            this.labelDefinition = new System.Windows.Forms.Label();
            this.comboBoxDefinitions = new System.Windows.Forms.ComboBox();
            this.labelKeyboard = new System.Windows.Forms.Label();
            this.comboBoxKeyboards = new System.Windows.Forms.ComboBox();
            this.buttonOpenLayout = new System.Windows.Forms.Button();
            this.buttonSaveLayout = new System.Windows.Forms.Button();
            this.buttonProgram = new System.Windows.Forms.Button();
            this.labelCaptionProductName = new System.Windows.Forms.Label();
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelCaptionSerialNumber = new System.Windows.Forms.Label();
            this.labelSerialNumber = new System.Windows.Forms.Label();
            this.labelCaptionFirmware = new System.Windows.Forms.Label();
            this.labelFirmware = new System.Windows.Forms.Label();
            this.labelCaptionMapName = new System.Windows.Forms.Label();
            this.labelMapName = new System.Windows.Forms.Label();
            this.panelKeyboard = new System.Windows.Forms.Panel();
            this.keyboard = new Torrovik.Keyboard.Core.ControlKeyboard();
            this.groupBoxKey = new System.Windows.Forms.GroupBox();
            this.sequenceEditor = new Torrovik.Keyboard.Programmer.SequenceEditor();
            this.labelLegend = new System.Windows.Forms.Label();
            this.textBoxLegend = new System.Windows.Forms.TextBox();
            this.labelColor = new System.Windows.Forms.Label();
            this.colorPicker = new Torrovik.Keyboard.Programmer.ColorPicker();
            this.labelPause = new System.Windows.Forms.Label();
            this.numericUpDownPause = new System.Windows.Forms.NumericUpDown();
            this.buttonPause = new System.Windows.Forms.Button();
            this.labelMappedKeys = new System.Windows.Forms.Label();
            this.comboBoxMappedKeys = new System.Windows.Forms.ComboBox();
            this.buttonAddKey = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageMacros = new System.Windows.Forms.TabPage();
            this.controlMacroList = new Torrovik.Keyboard.Programmer.ControlMacroList();
            this.tabPageTest = new System.Windows.Forms.TabPage();
            this.controlTest = new Torrovik.Keyboard.Programmer.ControlTest();
            this.tabPageUpgrade = new System.Windows.Forms.TabPage();
            this.controlUpgrade = new Torrovik.Keyboard.Programmer.ControlUpgrade();
            this.panelKeyboard.SuspendLayout();
            this.groupBoxKey.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageMacros.SuspendLayout();
            this.tabPageTest.SuspendLayout();
            this.tabPageUpgrade.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPause)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDefinition
            // 
            this.labelDefinition.Location = new System.Drawing.Point(12, 15);
            this.labelDefinition.AutoSize = true;
            this.labelDefinition.Name = "labelDefinition";
            this.labelDefinition.TabIndex = 0;
            this.labelDefinition.Text = "Definition";
            // 
            // comboBoxDefinitions
            // 
            this.comboBoxDefinitions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDefinitions.Location = new System.Drawing.Point(80, 12);
            this.comboBoxDefinitions.Name = "comboBoxDefinitions";
            this.comboBoxDefinitions.Size = new System.Drawing.Size(180, 21);
            this.comboBoxDefinitions.TabIndex = 1;
            this.comboBoxDefinitions.SelectedIndexChanged += new System.EventHandler(this.comboBoxDefinitions_SelectedIndexChanged);
            // 
            // labelKeyboard
            // 
            this.labelKeyboard.Location = new System.Drawing.Point(280, 15);
            this.labelKeyboard.AutoSize = true;
            this.labelKeyboard.Name = "labelKeyboard";
            this.labelKeyboard.TabIndex = 2;
            this.labelKeyboard.Text = "Keyboard";
            // 
            // comboBoxKeyboards
            // 
            this.comboBoxKeyboards.DisplayMember = "DisplayName";
            this.comboBoxKeyboards.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxKeyboards.Location = new System.Drawing.Point(340, 12);
            this.comboBoxKeyboards.Name = "comboBoxKeyboards";
            this.comboBoxKeyboards.Size = new System.Drawing.Size(260, 21);
            this.comboBoxKeyboards.TabIndex = 3;
            this.comboBoxKeyboards.SelectedIndexChanged += new System.EventHandler(this.comboBoxKeyboards_SelectedIndexChanged);
            // 
            // buttonOpenLayout
            // 
            this.buttonOpenLayout.Location = new System.Drawing.Point(1040, 10);
            this.buttonOpenLayout.Name = "buttonOpenLayout";
            this.buttonOpenLayout.Size = new System.Drawing.Size(100, 25);
            this.buttonOpenLayout.TabIndex = 4;
            this.buttonOpenLayout.Text = "Open layout";
            this.buttonOpenLayout.UseVisualStyleBackColor = true;
            this.buttonOpenLayout.Click += new System.EventHandler(this.buttonOpenLayout_Click);
            // 
            // buttonSaveLayout
            // 
            this.buttonSaveLayout.Location = new System.Drawing.Point(1146, 10);
            this.buttonSaveLayout.Name = "buttonSaveLayout";
            this.buttonSaveLayout.Size = new System.Drawing.Size(100, 25);
            this.buttonSaveLayout.TabIndex = 5;
            this.buttonSaveLayout.Text = "Save layout";
            this.buttonSaveLayout.UseVisualStyleBackColor = true;
            this.buttonSaveLayout.Click += new System.EventHandler(this.buttonSaveLayout_Click);
            // 
            // buttonProgram
            // 
            this.buttonProgram.Location = new System.Drawing.Point(1252, 10);
            this.buttonProgram.Name = "buttonProgram";
            this.buttonProgram.Size = new System.Drawing.Size(120, 25);
            this.buttonProgram.TabIndex = 6;
            this.buttonProgram.Text = "Program keyboard";
            this.buttonProgram.UseVisualStyleBackColor = true;
            this.buttonProgram.Click += new System.EventHandler(this.buttonProgram_Click);
            // 
            // labelCaptionProductName
            // 
            this.labelCaptionProductName.Location = new System.Drawing.Point(12, 44);
            this.labelCaptionProductName.AutoSize = true;
            this.labelCaptionProductName.Name = "labelCaptionProductName";
            this.labelCaptionProductName.TabIndex = 7;
            this.labelCaptionProductName.Text = "Product:";
            // 
            // labelProductName
            // 
            this.labelProductName.Location = new System.Drawing.Point(72, 44);
            this.labelProductName.AutoSize = true;
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.TabIndex = 8;
            // 
            // labelCaptionSerialNumber
            // 
            this.labelCaptionSerialNumber.Location = new System.Drawing.Point(272, 44);
            this.labelCaptionSerialNumber.AutoSize = true;
            this.labelCaptionSerialNumber.Name = "labelCaptionSerialNumber";
            this.labelCaptionSerialNumber.TabIndex = 9;
            this.labelCaptionSerialNumber.Text = "Serial number:";
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.Location = new System.Drawing.Point(362, 44);
            this.labelSerialNumber.AutoSize = true;
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.TabIndex = 10;
            // 
            // labelCaptionFirmware
            // 
            this.labelCaptionFirmware.Location = new System.Drawing.Point(532, 44);
            this.labelCaptionFirmware.AutoSize = true;
            this.labelCaptionFirmware.Name = "labelCaptionFirmware";
            this.labelCaptionFirmware.TabIndex = 11;
            this.labelCaptionFirmware.Text = "Firmware:";
            // 
            // labelFirmware
            // 
            this.labelFirmware.Location = new System.Drawing.Point(592, 44);
            this.labelFirmware.AutoSize = true;
            this.labelFirmware.Name = "labelFirmware";
            this.labelFirmware.TabIndex = 12;
            // 
            // labelCaptionMapName
            // 
            this.labelCaptionMapName.Location = new System.Drawing.Point(792, 44);
            this.labelCaptionMapName.AutoSize = true;
            this.labelCaptionMapName.Name = "labelCaptionMapName";
            this.labelCaptionMapName.TabIndex = 13;
            this.labelCaptionMapName.Text = "Map name:";
            // 
            // labelMapName
            // 
            this.labelMapName.Location = new System.Drawing.Point(852, 44);
            this.labelMapName.AutoSize = true;
            this.labelMapName.Name = "labelMapName";
            this.labelMapName.TabIndex = 14;
            // 
            // panelKeyboard
            // 
            this.panelKeyboard.AutoScroll = true;
            this.panelKeyboard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelKeyboard.Controls.Add(this.keyboard);
            this.panelKeyboard.Location = new System.Drawing.Point(12, 66);
            this.panelKeyboard.Name = "panelKeyboard";
            this.panelKeyboard.Size = new System.Drawing.Size(1360, 320);
            this.panelKeyboard.TabIndex = 15;
            // 
            // keyboard
            // 
            this.keyboard.Location = new System.Drawing.Point(0, 0);
            this.keyboard.Name = "keyboard";
            this.keyboard.Size = new System.Drawing.Size(1340, 300);
            this.keyboard.TabIndex = 0;
            this.keyboard.KeyPressed += new System.EventHandler<Torrovik.Keyboard.Core.KeyPressedEventArgs>(this.keyboard_KeyPressed);
            // 
            // groupBoxKey
            // 
            this.groupBoxKey.Controls.Add(this.sequenceEditor);
            this.groupBoxKey.Controls.Add(this.labelLegend);
            this.groupBoxKey.Controls.Add(this.textBoxLegend);
            this.groupBoxKey.Controls.Add(this.labelColor);
            this.groupBoxKey.Controls.Add(this.colorPicker);
            this.groupBoxKey.Controls.Add(this.labelPause);
            this.groupBoxKey.Controls.Add(this.numericUpDownPause);
            this.groupBoxKey.Controls.Add(this.buttonPause);
            this.groupBoxKey.Controls.Add(this.labelMappedKeys);
            this.groupBoxKey.Controls.Add(this.comboBoxMappedKeys);
            this.groupBoxKey.Controls.Add(this.buttonAddKey);
            this.groupBoxKey.Location = new System.Drawing.Point(12, 396);
            this.groupBoxKey.Name = "groupBoxKey";
            this.groupBoxKey.Size = new System.Drawing.Size(660, 340);
            this.groupBoxKey.TabIndex = 16;
            this.groupBoxKey.TabStop = false;
            this.groupBoxKey.Text = "Selected key";
            // 
            // sequenceEditor
            // 
            this.sequenceEditor.Location = new System.Drawing.Point(10, 22);
            this.sequenceEditor.Name = "sequenceEditor";
            this.sequenceEditor.Size = new System.Drawing.Size(640, 120);
            this.sequenceEditor.TabIndex = 0;
            this.sequenceEditor.Changed += new System.EventHandler<System.EventArgs>(this.sequenceEditor_Changed);
            // 
            // labelLegend
            // 
            this.labelLegend.Location = new System.Drawing.Point(10, 155);
            this.labelLegend.AutoSize = true;
            this.labelLegend.Name = "labelLegend";
            this.labelLegend.TabIndex = 1;
            this.labelLegend.Text = "Legend";
            // 
            // textBoxLegend
            // 
            this.textBoxLegend.Location = new System.Drawing.Point(110, 152);
            this.textBoxLegend.Name = "textBoxLegend";
            this.textBoxLegend.Size = new System.Drawing.Size(200, 20);
            this.textBoxLegend.TabIndex = 2;
            this.textBoxLegend.TextChanged += new System.EventHandler(this.textBoxLegend_TextChanged);
            // 
            // labelColor
            // 
            this.labelColor.Location = new System.Drawing.Point(10, 185);
            this.labelColor.AutoSize = true;
            this.labelColor.Name = "labelColor";
            this.labelColor.TabIndex = 3;
            this.labelColor.Text = "Colour";
            // 
            // colorPicker
            // 
            this.colorPicker.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.colorPicker.Location = new System.Drawing.Point(110, 182);
            this.colorPicker.Name = "colorPicker";
            this.colorPicker.Size = new System.Drawing.Size(200, 21);
            this.colorPicker.TabIndex = 4;
            this.colorPicker.SelectedIndexChanged += new System.EventHandler(this.colorPicker_SelectedIndexChanged);
            // 
            // labelPause
            // 
            this.labelPause.Location = new System.Drawing.Point(10, 215);
            this.labelPause.AutoSize = true;
            this.labelPause.Name = "labelPause";
            this.labelPause.TabIndex = 5;
            this.labelPause.Text = "Pause (ms)";
            // 
            // numericUpDownPause
            // 
            this.numericUpDownPause.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericUpDownPause.Location = new System.Drawing.Point(110, 212);
            this.numericUpDownPause.Maximum = new decimal(new int[] { 2230, 0, 0, 0 });
            this.numericUpDownPause.Name = "numericUpDownPause";
            this.numericUpDownPause.Size = new System.Drawing.Size(80, 20);
            this.numericUpDownPause.TabIndex = 6;
            this.numericUpDownPause.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // buttonPause
            // 
            this.buttonPause.Location = new System.Drawing.Point(200, 210);
            this.buttonPause.Name = "buttonPause";
            this.buttonPause.Size = new System.Drawing.Size(110, 25);
            this.buttonPause.TabIndex = 7;
            this.buttonPause.Text = "Add pause";
            this.buttonPause.UseVisualStyleBackColor = true;
            this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
            // 
            // labelMappedKeys
            // 
            this.labelMappedKeys.Location = new System.Drawing.Point(10, 245);
            this.labelMappedKeys.AutoSize = true;
            this.labelMappedKeys.Name = "labelMappedKeys";
            this.labelMappedKeys.TabIndex = 8;
            this.labelMappedKeys.Text = "Key";
            // 
            // comboBoxMappedKeys
            // 
            this.comboBoxMappedKeys.DisplayMember = "Label";
            this.comboBoxMappedKeys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMappedKeys.Location = new System.Drawing.Point(110, 242);
            this.comboBoxMappedKeys.Name = "comboBoxMappedKeys";
            this.comboBoxMappedKeys.Size = new System.Drawing.Size(200, 21);
            this.comboBoxMappedKeys.TabIndex = 9;
            // 
            // buttonAddKey
            // 
            this.buttonAddKey.Location = new System.Drawing.Point(320, 240);
            this.buttonAddKey.Name = "buttonAddKey";
            this.buttonAddKey.Size = new System.Drawing.Size(110, 25);
            this.buttonAddKey.TabIndex = 10;
            this.buttonAddKey.Text = "Add key";
            this.buttonAddKey.UseVisualStyleBackColor = true;
            this.buttonAddKey.Click += new System.EventHandler(this.buttonAddKey_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageMacros);
            this.tabControl.Controls.Add(this.tabPageTest);
            this.tabControl.Controls.Add(this.tabPageUpgrade);
            this.tabControl.Location = new System.Drawing.Point(684, 396);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(688, 340);
            this.tabControl.TabIndex = 17;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageMacros
            // 
            this.tabPageMacros.Controls.Add(this.controlMacroList);
            this.tabPageMacros.Location = new System.Drawing.Point(4, 22);
            this.tabPageMacros.Name = "tabPageMacros";
            this.tabPageMacros.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageMacros.Size = new System.Drawing.Size(680, 314);
            this.tabPageMacros.TabIndex = 0;
            this.tabPageMacros.Text = "Macros";
            this.tabPageMacros.UseVisualStyleBackColor = true;
            // 
            // controlMacroList
            // 
            this.controlMacroList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlMacroList.Location = new System.Drawing.Point(3, 3);
            this.controlMacroList.Name = "controlMacroList";
            this.controlMacroList.Size = new System.Drawing.Size(674, 308);
            this.controlMacroList.TabIndex = 0;
            // 
            // tabPageTest
            // 
            this.tabPageTest.Controls.Add(this.controlTest);
            this.tabPageTest.Location = new System.Drawing.Point(4, 22);
            this.tabPageTest.Name = "tabPageTest";
            this.tabPageTest.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTest.Size = new System.Drawing.Size(680, 314);
            this.tabPageTest.TabIndex = 1;
            this.tabPageTest.Text = "Test";
            this.tabPageTest.UseVisualStyleBackColor = true;
            // 
            // controlTest
            // 
            this.controlTest.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlTest.Location = new System.Drawing.Point(3, 3);
            this.controlTest.Name = "controlTest";
            this.controlTest.Size = new System.Drawing.Size(674, 308);
            this.controlTest.TabIndex = 0;
            // 
            // tabPageUpgrade
            // 
            this.tabPageUpgrade.Controls.Add(this.controlUpgrade);
            this.tabPageUpgrade.Location = new System.Drawing.Point(4, 22);
            this.tabPageUpgrade.Name = "tabPageUpgrade";
            this.tabPageUpgrade.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageUpgrade.Size = new System.Drawing.Size(680, 314);
            this.tabPageUpgrade.TabIndex = 2;
            this.tabPageUpgrade.Text = "Upgrade";
            this.tabPageUpgrade.UseVisualStyleBackColor = true;
            // 
            // controlUpgrade
            // 
            this.controlUpgrade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlUpgrade.Location = new System.Drawing.Point(3, 3);
            this.controlUpgrade.Name = "controlUpgrade";
            this.controlUpgrade.Size = new System.Drawing.Size(674, 308);
            this.controlUpgrade.TabIndex = 0;
            this.controlUpgrade.DfuFound += new System.EventHandler<Torrovik.Keyboard.Programmer.DfuEventArgs>(this.controlUpgrade_DfuFound);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1384, 748);
            this.Controls.Add(this.labelDefinition);
            this.Controls.Add(this.comboBoxDefinitions);
            this.Controls.Add(this.labelKeyboard);
            this.Controls.Add(this.comboBoxKeyboards);
            this.Controls.Add(this.buttonOpenLayout);
            this.Controls.Add(this.buttonSaveLayout);
            this.Controls.Add(this.buttonProgram);
            this.Controls.Add(this.labelCaptionProductName);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelCaptionSerialNumber);
            this.Controls.Add(this.labelSerialNumber);
            this.Controls.Add(this.labelCaptionFirmware);
            this.Controls.Add(this.labelFirmware);
            this.Controls.Add(this.labelCaptionMapName);
            this.Controls.Add(this.labelMapName);
            this.Controls.Add(this.panelKeyboard);
            this.Controls.Add(this.groupBoxKey);
            this.Controls.Add(this.tabControl);
            this.Name = "Form1";
            this.Text = "Keyboard Programmer";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.panelKeyboard.ResumeLayout(false);
            this.groupBoxKey.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageMacros.ResumeLayout(false);
            this.tabPageTest.ResumeLayout(false);
            this.tabPageUpgrade.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPause)).EndInit();
            this.groupBoxKey.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelDefinition;
        private System.Windows.Forms.ComboBox comboBoxDefinitions;
        private System.Windows.Forms.Label labelKeyboard;
        private System.Windows.Forms.ComboBox comboBoxKeyboards;
        private System.Windows.Forms.Button buttonOpenLayout;
        private System.Windows.Forms.Button buttonSaveLayout;
        private System.Windows.Forms.Button buttonProgram;
        private System.Windows.Forms.Label labelCaptionProductName;
        private System.Windows.Forms.Label labelProductName;
        private System.Windows.Forms.Label labelCaptionSerialNumber;
        private System.Windows.Forms.Label labelSerialNumber;
        private System.Windows.Forms.Label labelCaptionFirmware;
        private System.Windows.Forms.Label labelFirmware;
        private System.Windows.Forms.Label labelCaptionMapName;
        private System.Windows.Forms.Label labelMapName;
        private System.Windows.Forms.Panel panelKeyboard;
        private Torrovik.Keyboard.Core.ControlKeyboard keyboard;
        private System.Windows.Forms.GroupBox groupBoxKey;
        private Torrovik.Keyboard.Programmer.SequenceEditor sequenceEditor;
        private System.Windows.Forms.Label labelLegend;
        private System.Windows.Forms.TextBox textBoxLegend;
        private System.Windows.Forms.Label labelColor;
        private Torrovik.Keyboard.Programmer.ColorPicker colorPicker;
        private System.Windows.Forms.Label labelPause;
        private System.Windows.Forms.NumericUpDown numericUpDownPause;
        private System.Windows.Forms.Button buttonPause;
        private System.Windows.Forms.Label labelMappedKeys;
        private System.Windows.Forms.ComboBox comboBoxMappedKeys;
        private System.Windows.Forms.Button buttonAddKey;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageMacros;
        private Torrovik.Keyboard.Programmer.ControlMacroList controlMacroList;
        private System.Windows.Forms.TabPage tabPageTest;
        private Torrovik.Keyboard.Programmer.ControlTest controlTest;
        private System.Windows.Forms.TabPage tabPageUpgrade;
        private Torrovik.Keyboard.Programmer.ControlUpgrade controlUpgrade;
    }
}
