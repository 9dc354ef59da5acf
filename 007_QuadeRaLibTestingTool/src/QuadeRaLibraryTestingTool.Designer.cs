namespace QuadeRaLibTestingTool
{
    partial class QuadeRaLibraryTestingTool
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuadeRaLibraryTestingTool));
            this.btnConnectButton = new System.Windows.Forms.Button();
            this.lblControllerUpdate = new System.Windows.Forms.Label();
            this.CmboxCoilTypeSelection = new System.Windows.Forms.ComboBox();
            this.chkBoxDigitalPing = new System.Windows.Forms.CheckBox();
            this.btnStartCapture = new System.Windows.Forms.Button();
            this.btnStopCapture = new System.Windows.Forms.Button();
            this.btnSetLoad = new System.Windows.Forms.Button();
            this.btnSetRectifiedvolt = new System.Windows.Forms.Button();
            this.btnReadvalues = new System.Windows.Forms.Button();
            this.btnStopread = new System.Windows.Forms.Button();
            this.lblRectifidVolt = new System.Windows.Forms.Label();
            this.lblRectfiedCurrent = new System.Windows.Forms.Label();
            this.lblRectifiedPower = new System.Windows.Forms.Label();
            this.lblSSvalue = new System.Windows.Forms.Label();
            this.lblReceivedPower = new System.Windows.Forms.Label();
            this.txtboxRectifiedVoltage = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.richtxtboxdataupdate = new System.Windows.Forms.RichTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lblFwversionNo = new System.Windows.Forms.Label();
            this.lblBoardserialNo = new System.Windows.Forms.Label();
            this.lblUnitsupdate = new System.Windows.Forms.Label();
            this.textboxloadupdate = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.radbtnOhms = new System.Windows.Forms.RadioButton();
            this.radbtnLoadinmA = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnConnectButton
            // 
            this.btnConnectButton.Location = new System.Drawing.Point(17, 20);
            this.btnConnectButton.Name = "btnConnectButton";
            this.btnConnectButton.Size = new System.Drawing.Size(101, 28);
            this.btnConnectButton.TabIndex = 0;
            this.btnConnectButton.Text = "Connect";
            this.btnConnectButton.UseVisualStyleBackColor = true;
            this.btnConnectButton.Click += new System.EventHandler(this.btnConnectButton_Click);
            // 
            // lblControllerUpdate
            // 
            this.lblControllerUpdate.AutoSize = true;
            this.lblControllerUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblControllerUpdate.Location = new System.Drawing.Point(198, 26);
            this.lblControllerUpdate.Name = "lblControllerUpdate";
            this.lblControllerUpdate.Size = new System.Drawing.Size(11, 15);
            this.lblControllerUpdate.TabIndex = 1;
            this.lblControllerUpdate.Text = "-";
            // 
            // CmboxCoilTypeSelection
            // 
            this.CmboxCoilTypeSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmboxCoilTypeSelection.FormattingEnabled = true;
            this.CmboxCoilTypeSelection.Items.AddRange(new object[] {
            "TPR#1A",
            "TPR#1B",
            "TPR#1C",
            "TPR#1D",
            "TPR#1E",
            "TPR#5",
            "TPR#6"});
            this.CmboxCoilTypeSelection.Location = new System.Drawing.Point(88, 24);
            this.CmboxCoilTypeSelection.Name = "CmboxCoilTypeSelection";
            this.CmboxCoilTypeSelection.Size = new System.Drawing.Size(123, 21);
            this.CmboxCoilTypeSelection.TabIndex = 2;
            this.CmboxCoilTypeSelection.SelectedIndexChanged += new System.EventHandler(this.CmboxCoilTypeSelection_SelectedIndexChanged);
            // 
            // chkBoxDigitalPing
            // 
            this.chkBoxDigitalPing.AutoSize = true;
            this.chkBoxDigitalPing.Location = new System.Drawing.Point(245, 26);
            this.chkBoxDigitalPing.Name = "chkBoxDigitalPing";
            this.chkBoxDigitalPing.Size = new System.Drawing.Size(115, 17);
            this.chkBoxDigitalPing.TabIndex = 3;
            this.chkBoxDigitalPing.Text = "Enable Digital Ping";
            this.chkBoxDigitalPing.UseVisualStyleBackColor = true;
            // 
            // btnStartCapture
            // 
            this.btnStartCapture.Location = new System.Drawing.Point(88, 59);
            this.btnStartCapture.Name = "btnStartCapture";
            this.btnStartCapture.Size = new System.Drawing.Size(124, 23);
            this.btnStartCapture.TabIndex = 4;
            this.btnStartCapture.Text = "Start Capture";
            this.btnStartCapture.UseVisualStyleBackColor = true;
            this.btnStartCapture.Click += new System.EventHandler(this.btnStartCapture_Click);
            // 
            // btnStopCapture
            // 
            this.btnStopCapture.Location = new System.Drawing.Point(245, 59);
            this.btnStopCapture.Name = "btnStopCapture";
            this.btnStopCapture.Size = new System.Drawing.Size(124, 23);
            this.btnStopCapture.TabIndex = 5;
            this.btnStopCapture.Text = "Stop Capture";
            this.btnStopCapture.UseVisualStyleBackColor = true;
            this.btnStopCapture.Click += new System.EventHandler(this.btnStopCapture_Click);
            // 
            // btnSetLoad
            // 
            this.btnSetLoad.Location = new System.Drawing.Point(245, 185);
            this.btnSetLoad.Name = "btnSetLoad";
            this.btnSetLoad.Size = new System.Drawing.Size(124, 23);
            this.btnSetLoad.TabIndex = 6;
            this.btnSetLoad.Text = "SetLoad";
            this.btnSetLoad.UseVisualStyleBackColor = true;
            this.btnSetLoad.Click += new System.EventHandler(this.btnSetLoad_Click);
            // 
            // btnSetRectifiedvolt
            // 
            this.btnSetRectifiedvolt.Location = new System.Drawing.Point(245, 102);
            this.btnSetRectifiedvolt.Name = "btnSetRectifiedvolt";
            this.btnSetRectifiedvolt.Size = new System.Drawing.Size(124, 23);
            this.btnSetRectifiedvolt.TabIndex = 7;
            this.btnSetRectifiedvolt.Text = "Set Voltage";
            this.btnSetRectifiedvolt.UseVisualStyleBackColor = true;
            this.btnSetRectifiedvolt.Click += new System.EventHandler(this.btnSetRectifiedvolt_Click);
            // 
            // btnReadvalues
            // 
            this.btnReadvalues.Location = new System.Drawing.Point(14, 28);
            this.btnReadvalues.Name = "btnReadvalues";
            this.btnReadvalues.Size = new System.Drawing.Size(104, 23);
            this.btnReadvalues.TabIndex = 8;
            this.btnReadvalues.Text = "Read Values";
            this.btnReadvalues.UseVisualStyleBackColor = true;
            this.btnReadvalues.Click += new System.EventHandler(this.btnReadvalues_Click);
            // 
            // btnStopread
            // 
            this.btnStopread.Location = new System.Drawing.Point(138, 28);
            this.btnStopread.Name = "btnStopread";
            this.btnStopread.Size = new System.Drawing.Size(104, 23);
            this.btnStopread.TabIndex = 9;
            this.btnStopread.Text = " Stop Read";
            this.btnStopread.UseVisualStyleBackColor = true;
            this.btnStopread.Click += new System.EventHandler(this.btnStopread_Click);
            // 
            // lblRectifidVolt
            // 
            this.lblRectifidVolt.AutoSize = true;
            this.lblRectifidVolt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRectifidVolt.Location = new System.Drawing.Point(135, 127);
            this.lblRectifidVolt.Name = "lblRectifidVolt";
            this.lblRectifidVolt.Size = new System.Drawing.Size(11, 15);
            this.lblRectifidVolt.TabIndex = 10;
            this.lblRectifidVolt.Text = "-";
            // 
            // lblRectfiedCurrent
            // 
            this.lblRectfiedCurrent.AutoSize = true;
            this.lblRectfiedCurrent.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRectfiedCurrent.Location = new System.Drawing.Point(135, 152);
            this.lblRectfiedCurrent.Name = "lblRectfiedCurrent";
            this.lblRectfiedCurrent.Size = new System.Drawing.Size(11, 15);
            this.lblRectfiedCurrent.TabIndex = 11;
            this.lblRectfiedCurrent.Text = "-";
            // 
            // lblRectifiedPower
            // 
            this.lblRectifiedPower.AutoSize = true;
            this.lblRectifiedPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRectifiedPower.Location = new System.Drawing.Point(135, 177);
            this.lblRectifiedPower.Name = "lblRectifiedPower";
            this.lblRectifiedPower.Size = new System.Drawing.Size(11, 15);
            this.lblRectifiedPower.TabIndex = 12;
            this.lblRectifiedPower.Text = "-";
            // 
            // lblSSvalue
            // 
            this.lblSSvalue.AutoSize = true;
            this.lblSSvalue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSSvalue.Location = new System.Drawing.Point(135, 77);
            this.lblSSvalue.Name = "lblSSvalue";
            this.lblSSvalue.Size = new System.Drawing.Size(11, 15);
            this.lblSSvalue.TabIndex = 13;
            this.lblSSvalue.Text = "-";
            // 
            // lblReceivedPower
            // 
            this.lblReceivedPower.AutoSize = true;
            this.lblReceivedPower.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReceivedPower.Location = new System.Drawing.Point(135, 102);
            this.lblReceivedPower.Name = "lblReceivedPower";
            this.lblReceivedPower.Size = new System.Drawing.Size(11, 15);
            this.lblReceivedPower.TabIndex = 14;
            this.lblReceivedPower.Text = "-";
            // 
            // txtboxRectifiedVoltage
            // 
            this.txtboxRectifiedVoltage.Location = new System.Drawing.Point(88, 104);
            this.txtboxRectifiedVoltage.Name = "txtboxRectifiedVoltage";
            this.txtboxRectifiedVoltage.Size = new System.Drawing.Size(93, 20);
            this.txtboxRectifiedVoltage.TabIndex = 15;
            this.txtboxRectifiedVoltage.Text = "4.2";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(190, 105);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 15);
            this.label1.TabIndex = 16;
            this.label1.Text = "Volts";
            // 
            // richtxtboxdataupdate
            // 
            this.richtxtboxdataupdate.Location = new System.Drawing.Point(17, 322);
            this.richtxtboxdataupdate.Name = "richtxtboxdataupdate";
            this.richtxtboxdataupdate.Size = new System.Drawing.Size(710, 369);
            this.richtxtboxdataupdate.TabIndex = 19;
            this.richtxtboxdataupdate.Text = "";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(11, 126);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(117, 15);
            this.label3.TabIndex = 20;
            this.label3.Text = "Rectified Voltage(V):";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(12, 151);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(116, 15);
            this.label4.TabIndex = 21;
            this.label4.Text = "Rectified Current(A):";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(13, 176);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(115, 15);
            this.label5.TabIndex = 22;
            this.label5.Text = "Rectified Power(W):";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(34, 76);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(94, 15);
            this.label6.TabIndex = 23;
            this.label6.Text = "Signal Strength:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(7, 101);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(121, 15);
            this.label7.TabIndex = 24;
            this.label7.Text = "Received Power (W):";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(20, 160);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 15);
            this.label8.TabIndex = 25;
            this.label8.Text = "Set Load:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(7, 105);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(72, 15);
            this.label9.TabIndex = 26;
            this.label9.Text = "Set Voltage:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(11, 26);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(68, 15);
            this.label10.TabIndex = 27;
            this.label10.Text = "Select Coil:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(145, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(44, 15);
            this.label11.TabIndex = 28;
            this.label11.Text = "Status:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(325, 26);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(73, 15);
            this.label12.TabIndex = 29;
            this.label12.Text = "Version No.:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(537, 26);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(64, 15);
            this.label13.TabIndex = 30;
            this.label13.Text = "Serial No.:";
            // 
            // lblFwversionNo
            // 
            this.lblFwversionNo.AutoSize = true;
            this.lblFwversionNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFwversionNo.Location = new System.Drawing.Point(404, 26);
            this.lblFwversionNo.Name = "lblFwversionNo";
            this.lblFwversionNo.Size = new System.Drawing.Size(11, 15);
            this.lblFwversionNo.TabIndex = 31;
            this.lblFwversionNo.Text = "-";
            // 
            // lblBoardserialNo
            // 
            this.lblBoardserialNo.AutoSize = true;
            this.lblBoardserialNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBoardserialNo.Location = new System.Drawing.Point(607, 26);
            this.lblBoardserialNo.Name = "lblBoardserialNo";
            this.lblBoardserialNo.Size = new System.Drawing.Size(11, 15);
            this.lblBoardserialNo.TabIndex = 32;
            this.lblBoardserialNo.Text = "-";
            // 
            // lblUnitsupdate
            // 
            this.lblUnitsupdate.AutoSize = true;
            this.lblUnitsupdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUnitsupdate.Location = new System.Drawing.Point(322, 163);
            this.lblUnitsupdate.Name = "lblUnitsupdate";
            this.lblUnitsupdate.Size = new System.Drawing.Size(40, 15);
            this.lblUnitsupdate.TabIndex = 34;
            this.lblUnitsupdate.Text = "Ohms";
            // 
            // textboxloadupdate
            // 
            this.textboxloadupdate.Location = new System.Drawing.Point(245, 159);
            this.textboxloadupdate.Name = "textboxloadupdate";
            this.textboxloadupdate.Size = new System.Drawing.Size(78, 20);
            this.textboxloadupdate.TabIndex = 33;
            this.textboxloadupdate.Text = "32";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(14, 304);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(82, 15);
            this.label16.TabIndex = 36;
            this.label16.Text = "Qi Messages:";
            // 
            // radbtnOhms
            // 
            this.radbtnOhms.AutoSize = true;
            this.radbtnOhms.Checked = true;
            this.radbtnOhms.Location = new System.Drawing.Point(88, 145);
            this.radbtnOhms.Name = "radbtnOhms";
            this.radbtnOhms.Size = new System.Drawing.Size(106, 17);
            this.radbtnOhms.TabIndex = 37;
            this.radbtnOhms.TabStop = true;
            this.radbtnOhms.Text = "SetLoad in Ohms";
            this.radbtnOhms.UseVisualStyleBackColor = true;
            this.radbtnOhms.CheckedChanged += new System.EventHandler(this.radbtnOhms_CheckedChanged);
            // 
            // radbtnLoadinmA
            // 
            this.radbtnLoadinmA.AutoSize = true;
            this.radbtnLoadinmA.Location = new System.Drawing.Point(88, 177);
            this.radbtnLoadinmA.Name = "radbtnLoadinmA";
            this.radbtnLoadinmA.Size = new System.Drawing.Size(94, 17);
            this.radbtnLoadinmA.TabIndex = 38;
            this.radbtnLoadinmA.Text = "SetLoad in mA";
            this.radbtnLoadinmA.UseVisualStyleBackColor = true;
            this.radbtnLoadinmA.CheckedChanged += new System.EventHandler(this.radbtnLoadinmA_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radbtnOhms);
            this.groupBox2.Controls.Add(this.txtboxRectifiedVoltage);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.CmboxCoilTypeSelection);
            this.groupBox2.Controls.Add(this.radbtnLoadinmA);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.textboxloadupdate);
            this.groupBox2.Controls.Add(this.lblUnitsupdate);
            this.groupBox2.Controls.Add(this.chkBoxDigitalPing);
            this.groupBox2.Controls.Add(this.btnStartCapture);
            this.groupBox2.Controls.Add(this.btnSetLoad);
            this.groupBox2.Controls.Add(this.btnSetRectifiedvolt);
            this.groupBox2.Controls.Add(this.btnStopCapture);
            this.groupBox2.Location = new System.Drawing.Point(17, 63);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(396, 223);
            this.groupBox2.TabIndex = 40;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Configure Controller";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnReadvalues);
            this.groupBox4.Controls.Add(this.btnStopread);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.lblRectifidVolt);
            this.groupBox4.Controls.Add(this.lblSSvalue);
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this.lblRectfiedCurrent);
            this.groupBox4.Controls.Add(this.lblReceivedPower);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.label5);
            this.groupBox4.Controls.Add(this.lblRectifiedPower);
            this.groupBox4.Location = new System.Drawing.Point(440, 63);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(287, 223);
            this.groupBox4.TabIndex = 42;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Read Data";
            // 
            // QuadeRaLibraryTestingTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 703);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.lblBoardserialNo);
            this.Controls.Add(this.lblFwversionNo);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.richtxtboxdataupdate);
            this.Controls.Add(this.lblControllerUpdate);
            this.Controls.Add(this.btnConnectButton);
            this.Name = "QuadeRaLibraryTestingTool";
            this.Text = "QuadeRaLibTestingTool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuadeRaLibraryTestingTool_FormClosing);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnConnectButton;
        private System.Windows.Forms.Label lblControllerUpdate;
        private System.Windows.Forms.ComboBox CmboxCoilTypeSelection;
        private System.Windows.Forms.CheckBox chkBoxDigitalPing;
        private System.Windows.Forms.Button btnStartCapture;
        private System.Windows.Forms.Button btnStopCapture;
        private System.Windows.Forms.Button btnSetLoad;
        private System.Windows.Forms.Button btnSetRectifiedvolt;
        private System.Windows.Forms.Button btnReadvalues;
        private System.Windows.Forms.Button btnStopread;
        private System.Windows.Forms.Label lblRectifidVolt;
        private System.Windows.Forms.Label lblRectfiedCurrent;
        private System.Windows.Forms.Label lblRectifiedPower;
        private System.Windows.Forms.Label lblSSvalue;
        private System.Windows.Forms.Label lblReceivedPower;
        private System.Windows.Forms.TextBox txtboxRectifiedVoltage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RichTextBox richtxtboxdataupdate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label lblFwversionNo;
        private System.Windows.Forms.Label lblBoardserialNo;
        private System.Windows.Forms.Label lblUnitsupdate;
        private System.Windows.Forms.TextBox textboxloadupdate;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.RadioButton radbtnOhms;
        private System.Windows.Forms.RadioButton radbtnLoadinmA;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox4;
    }
}
