using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ZalraDex
{
    internal partial class Main : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.MenuStrip = new System.Windows.Forms.MenuStrip();
            this.FileStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StartupLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrintStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrintDialogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrintPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PageSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Timer = new System.Windows.Forms.Timer(this.components);
            this.OperatingModeGroupBox = new System.Windows.Forms.GroupBox();
            this.RebootButton = new System.Windows.Forms.Button();
            this.SetModeButton = new System.Windows.Forms.Button();
            this.DedicatedComputerRadioButton = new System.Windows.Forms.RadioButton();
            this.ApplicationRadioButton = new System.Windows.Forms.RadioButton();
            this.ProgramAccessGroupBox = new System.Windows.Forms.GroupBox();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.ExitPanel = new System.Windows.Forms.Panel();
            this.LogoutButton = new System.Windows.Forms.Button();
            this.ShutdownButton = new System.Windows.Forms.Button();
            this.ExitSetupButton = new System.Windows.Forms.Button();
            this.ActivatePanel = new System.Windows.Forms.Panel();
            this.LinkKeyCode = new System.Windows.Forms.LinkLabel();
            this.GrantAccessTitle = new System.Windows.Forms.Label();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.CompanyLoginLabel = new System.Windows.Forms.Label();
            this.CompanyLoginTextBox = new System.Windows.Forms.TextBox();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.GrantAccessButton = new System.Windows.Forms.Button();
            this.CancelGrantAccessButton = new System.Windows.Forms.Button();
            this.SetupPasswordPanel = new System.Windows.Forms.Panel();
            this.SetupPasswordTitleLabel = new System.Windows.Forms.Label();
            this.SetupPasswordLabel = new System.Windows.Forms.Label();
            this.SetupPasswordTextBox = new System.Windows.Forms.TextBox();
            this.SetupPasswordSetupButton = new System.Windows.Forms.Button();
            this.SetupPasswordCancelButton = new System.Windows.Forms.Button();
            this.WebBrowser = new System.Windows.Forms.WebBrowser();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.MenuStrip.SuspendLayout();
            this.OperatingModeGroupBox.SuspendLayout();
            this.ProgramAccessGroupBox.SuspendLayout();
            this.ExitPanel.SuspendLayout();
            this.ActivatePanel.SuspendLayout();
            this.SetupPasswordPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MenuStrip
            // 
            this.MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileStripMenuItem,
            this.PrintStripMenuItem});
            this.MenuStrip.Location = new System.Drawing.Point(0, 0);
            this.MenuStrip.Name = "MenuStrip";
            this.MenuStrip.Size = new System.Drawing.Size(649, 24);
            this.MenuStrip.TabIndex = 4;
            this.MenuStrip.Text = "MenuStrip";
            // 
            // FileStripMenuItem
            // 
            this.FileStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SetupToolStripMenuItem,
            this.AboutToolStripMenuItem,
            this.StartupLogToolStripMenuItem,
            this.ExitToolStripMenuItem});
            this.FileStripMenuItem.Name = "FileStripMenuItem";
            this.FileStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.FileStripMenuItem.Text = "File";
            // 
            // SetupToolStripMenuItem
            // 
            this.SetupToolStripMenuItem.Name = "SetupToolStripMenuItem";
            this.SetupToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.SetupToolStripMenuItem.ShowShortcutKeys = false;
            this.SetupToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.SetupToolStripMenuItem.Text = "Setup";
            this.SetupToolStripMenuItem.Click += new System.EventHandler(this.SetupToolStripMenuItem_Click);
            // 
            // AboutToolStripMenuItem
            // 
            this.AboutToolStripMenuItem.Name = "AboutToolStripMenuItem";
            this.AboutToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.AboutToolStripMenuItem.Text = "About";
            this.AboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
            // 
            // StartupLogToolStripMenuItem
            // 
            this.StartupLogToolStripMenuItem.Name = "StartupLogToolStripMenuItem";
            this.StartupLogToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.StartupLogToolStripMenuItem.Text = "Startup Log";
            this.StartupLogToolStripMenuItem.Visible = false;
            this.StartupLogToolStripMenuItem.Click += new System.EventHandler(this.StartupLogToolStripMenuItem_Click);
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.ExitToolStripMenuItem.Text = "Exit";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitApplication);
            // 
            // PrintStripMenuItem
            // 
            this.PrintStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PrintDialogToolStripMenuItem,
            this.PrintPreviewToolStripMenuItem,
            this.PageSetupToolStripMenuItem});
            this.PrintStripMenuItem.Name = "PrintStripMenuItem";
            this.PrintStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.PrintStripMenuItem.Text = "Print";
            // 
            // PrintDialogToolStripMenuItem
            // 
            this.PrintDialogToolStripMenuItem.Name = "PrintDialogToolStripMenuItem";
            this.PrintDialogToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.PrintDialogToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.PrintDialogToolStripMenuItem.Text = "Print";
            this.PrintDialogToolStripMenuItem.Click += new System.EventHandler(this.PrintDialogToolStripMenuItem_Click);
            // 
            // PrintPreviewToolStripMenuItem
            // 
            this.PrintPreviewToolStripMenuItem.Name = "PrintPreviewToolStripMenuItem";
            this.PrintPreviewToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.PrintPreviewToolStripMenuItem.Text = "Print Preview";
            this.PrintPreviewToolStripMenuItem.Click += new System.EventHandler(this.PrintPreviewToolStripMenuItem_Click);
            // 
            // PageSetupToolStripMenuItem
            // 
            this.PageSetupToolStripMenuItem.Name = "PageSetupToolStripMenuItem";
            this.PageSetupToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.PageSetupToolStripMenuItem.Text = "Page Setup";
            this.PageSetupToolStripMenuItem.Click += new System.EventHandler(this.PageSetupToolStripMenuItem_Click);
            // 
            // Timer
            // 
            this.Timer.Interval = 1000;
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // OperatingModeGroupBox
            // 
            this.OperatingModeGroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(216)))), ((int)(((byte)(220)))));
            this.OperatingModeGroupBox.Controls.Add(this.RebootButton);
            this.OperatingModeGroupBox.Controls.Add(this.SetModeButton);
            this.OperatingModeGroupBox.Controls.Add(this.DedicatedComputerRadioButton);
            this.OperatingModeGroupBox.Controls.Add(this.ApplicationRadioButton);
            this.OperatingModeGroupBox.Location = new System.Drawing.Point(47, 36);
            this.OperatingModeGroupBox.Name = "OperatingModeGroupBox";
            this.OperatingModeGroupBox.Size = new System.Drawing.Size(275, 90);
            this.OperatingModeGroupBox.TabIndex = 5;
            this.OperatingModeGroupBox.TabStop = false;
            this.OperatingModeGroupBox.Text = "Operating Mode:";
            this.OperatingModeGroupBox.Visible = false;
            // 
            // RebootButton
            // 
            this.RebootButton.Location = new System.Drawing.Point(147, 50);
            this.RebootButton.Name = "RebootButton";
            this.RebootButton.Size = new System.Drawing.Size(75, 23);
            this.RebootButton.TabIndex = 10;
            this.RebootButton.Text = "Reboot";
            this.RebootButton.UseVisualStyleBackColor = true;
            this.RebootButton.Visible = false;
            this.RebootButton.Click += new System.EventHandler(this.RebootButton_Click);
            // 
            // SetModeButton
            // 
            this.SetModeButton.Location = new System.Drawing.Point(53, 50);
            this.SetModeButton.Name = "SetModeButton";
            this.SetModeButton.Size = new System.Drawing.Size(75, 23);
            this.SetModeButton.TabIndex = 9;
            this.SetModeButton.Text = "Set Mode";
            this.SetModeButton.UseVisualStyleBackColor = true;
            this.SetModeButton.Click += new System.EventHandler(this.SetModeButton_Click);
            // 
            // DedicatedComputerRadioButton
            // 
            this.DedicatedComputerRadioButton.AutoSize = true;
            this.DedicatedComputerRadioButton.Location = new System.Drawing.Point(142, 20);
            this.DedicatedComputerRadioButton.Name = "DedicatedComputerRadioButton";
            this.DedicatedComputerRadioButton.Size = new System.Drawing.Size(122, 17);
            this.DedicatedComputerRadioButton.TabIndex = 1;
            this.DedicatedComputerRadioButton.TabStop = true;
            this.DedicatedComputerRadioButton.Text = "Dedicated Computer";
            this.DedicatedComputerRadioButton.UseVisualStyleBackColor = true;
            this.DedicatedComputerRadioButton.CheckedChanged += new System.EventHandler(this.ApplicationRadioButton_CheckedChanged);
            // 
            // ApplicationRadioButton
            // 
            this.ApplicationRadioButton.AutoSize = true;
            this.ApplicationRadioButton.Location = new System.Drawing.Point(38, 20);
            this.ApplicationRadioButton.Name = "ApplicationRadioButton";
            this.ApplicationRadioButton.Size = new System.Drawing.Size(77, 17);
            this.ApplicationRadioButton.TabIndex = 0;
            this.ApplicationRadioButton.TabStop = true;
            this.ApplicationRadioButton.Text = "Application";
            this.ApplicationRadioButton.UseVisualStyleBackColor = true;
            this.ApplicationRadioButton.CheckedChanged += new System.EventHandler(this.ApplicationRadioButton_CheckedChanged);
            // 
            // ProgramAccessGroupBox
            // 
            this.ProgramAccessGroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(216)))), ((int)(((byte)(220)))));
            this.ProgramAccessGroupBox.Controls.Add(this.RemoveButton);
            this.ProgramAccessGroupBox.Location = new System.Drawing.Point(47, 147);
            this.ProgramAccessGroupBox.Name = "ProgramAccessGroupBox";
            this.ProgramAccessGroupBox.Size = new System.Drawing.Size(275, 40);
            this.ProgramAccessGroupBox.TabIndex = 6;
            this.ProgramAccessGroupBox.TabStop = false;
            this.ProgramAccessGroupBox.Text = "\n          Program Access:";
            this.ProgramAccessGroupBox.Visible = false;
            // 
            // RemoveButton
            // 
            this.RemoveButton.Location = new System.Drawing.Point(134, 8);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(88, 23);
            this.RemoveButton.TabIndex = 6;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // ExitPanel
            // 
            this.ExitPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(216)))), ((int)(((byte)(220)))));
            this.ExitPanel.Controls.Add(this.LogoutButton);
            this.ExitPanel.Controls.Add(this.ShutdownButton);
            this.ExitPanel.Controls.Add(this.ExitSetupButton);
            this.ExitPanel.Location = new System.Drawing.Point(47, 201);
            this.ExitPanel.Name = "ExitPanel";
            this.ExitPanel.Size = new System.Drawing.Size(275, 61);
            this.ExitPanel.Visible = false;
            // 
            // LogoutButton
            // 
            this.LogoutButton.Location = new System.Drawing.Point(18, 20);
            this.LogoutButton.Name = "LogoutButton";
            this.LogoutButton.Size = new System.Drawing.Size(75, 23);
            this.LogoutButton.TabIndex = 7;
            this.LogoutButton.Text = "Logout";
            this.LogoutButton.UseVisualStyleBackColor = true;
            this.LogoutButton.Click += new System.EventHandler(this.LogoutButton_Click);
            // 
            // ShutdownButton
            // 
            this.ShutdownButton.Location = new System.Drawing.Point(99, 20);
            this.ShutdownButton.Name = "ShutdownButton";
            this.ShutdownButton.Size = new System.Drawing.Size(75, 23);
            this.ShutdownButton.TabIndex = 8;
            this.ShutdownButton.Text = "Shutdown";
            this.ShutdownButton.UseVisualStyleBackColor = true;
            this.ShutdownButton.Click += new System.EventHandler(this.ShutdownButton_Click);
            // 
            // ExitSetupButton
            // 
            this.ExitSetupButton.Location = new System.Drawing.Point(180, 20);
            this.ExitSetupButton.Name = "ExitSetupButton";
            this.ExitSetupButton.Size = new System.Drawing.Size(75, 23);
            this.ExitSetupButton.TabIndex = 9;
            this.ExitSetupButton.Text = "Exit Setup";
            this.ExitSetupButton.UseVisualStyleBackColor = true;
            this.ExitSetupButton.Click += new System.EventHandler(this.ExitSetupButton_Click);
            // 
            // ActivatePanel
            // 
            this.ActivatePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(216)))), ((int)(((byte)(220)))));
            this.ActivatePanel.Controls.Add(this.LinkKeyCode);
            this.ActivatePanel.Controls.Add(this.GrantAccessTitle);
            this.ActivatePanel.Controls.Add(this.PasswordLabel);
            this.ActivatePanel.Controls.Add(this.CompanyLoginLabel);
            this.ActivatePanel.Controls.Add(this.CompanyLoginTextBox);
            this.ActivatePanel.Controls.Add(this.PasswordTextBox);
            this.ActivatePanel.Controls.Add(this.GrantAccessButton);
            this.ActivatePanel.Controls.Add(this.CancelGrantAccessButton);
            this.ActivatePanel.Location = new System.Drawing.Point(343, 35);
            this.ActivatePanel.Name = "ActivatePanel";
            this.ActivatePanel.Size = new System.Drawing.Size(300, 240);
            this.ActivatePanel.TabIndex = 9;
            this.ActivatePanel.Visible = false;
            // 
            // LinkKeyCode
            // 
            this.LinkKeyCode.AutoSize = true;
            this.LinkKeyCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LinkKeyCode.Location = new System.Drawing.Point(93, 166);
            this.LinkKeyCode.Name = "LinkKeyCode";
            this.LinkKeyCode.Size = new System.Drawing.Size(109, 15);
            this.LinkKeyCode.TabIndex = 15;
            this.LinkKeyCode.TabStop = true;
            this.LinkKeyCode.Text = "Need a Key Code?";
            this.LinkKeyCode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkKeyCode_LinkClicked);
            // 
            // GrantAccessTitle
            // 
            this.GrantAccessTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GrantAccessTitle.Location = new System.Drawing.Point(15, 7);
            this.GrantAccessTitle.Name = "GrantAccessTitle";
            this.GrantAccessTitle.Size = new System.Drawing.Size(270, 54);
            this.GrantAccessTitle.TabIndex = 14;
            this.GrantAccessTitle.Text = "This computer needs a key code to use the ETC Vault.";
            this.GrantAccessTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PasswordLabel.Location = new System.Drawing.Point(50, 109);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(200, 16);
            this.PasswordLabel.TabIndex = 13;
            this.PasswordLabel.Text = "Key Code";
            this.PasswordLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // CompanyLoginLabel
            // 
            this.CompanyLoginLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CompanyLoginLabel.Location = new System.Drawing.Point(50, 63);
            this.CompanyLoginLabel.Name = "CompanyLoginLabel";
            this.CompanyLoginLabel.Size = new System.Drawing.Size(200, 16);
            this.CompanyLoginLabel.TabIndex = 12;
            this.CompanyLoginLabel.Text = "Company Login";
            this.CompanyLoginLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // CompanyLoginTextBox
            // 
            this.CompanyLoginTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CompanyLoginTextBox.Location = new System.Drawing.Point(50, 82);
            this.CompanyLoginTextBox.Name = "CompanyLoginTextBox";
            this.CompanyLoginTextBox.Size = new System.Drawing.Size(200, 22);
            this.CompanyLoginTextBox.TabIndex = 1;
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PasswordTextBox.Location = new System.Drawing.Point(50, 127);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.PasswordChar = '*';
            this.PasswordTextBox.Size = new System.Drawing.Size(200, 22);
            this.PasswordTextBox.TabIndex = 2;
            // 
            // GrantAccessButton
            // 
            this.GrantAccessButton.AutoSize = true;
            this.GrantAccessButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GrantAccessButton.Location = new System.Drawing.Point(40, 201);
            this.GrantAccessButton.Name = "GrantAccessButton";
            this.GrantAccessButton.Size = new System.Drawing.Size(100, 26);
            this.GrantAccessButton.TabIndex = 3;
            this.GrantAccessButton.Text = "Grant Access";
            this.GrantAccessButton.UseVisualStyleBackColor = true;
            this.GrantAccessButton.Click += new System.EventHandler(this.GrantAccessButton_Click);
            // 
            // CancelGrantAccessButton
            // 
            this.CancelGrantAccessButton.AutoSize = true;
            this.CancelGrantAccessButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelGrantAccessButton.Location = new System.Drawing.Point(160, 201);
            this.CancelGrantAccessButton.Name = "CancelGrantAccessButton";
            this.CancelGrantAccessButton.Size = new System.Drawing.Size(100, 26);
            this.CancelGrantAccessButton.TabIndex = 4;
            this.CancelGrantAccessButton.Text = "Cancel";
            this.CancelGrantAccessButton.UseVisualStyleBackColor = true;
            this.CancelGrantAccessButton.Click += new System.EventHandler(this.ExitApplication);
            // 
            // SetupPasswordPanel
            // 
            this.SetupPasswordPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(216)))), ((int)(((byte)(220)))));
            this.SetupPasswordPanel.Controls.Add(this.SetupPasswordTitleLabel);
            this.SetupPasswordPanel.Controls.Add(this.SetupPasswordLabel);
            this.SetupPasswordPanel.Controls.Add(this.SetupPasswordTextBox);
            this.SetupPasswordPanel.Controls.Add(this.SetupPasswordSetupButton);
            this.SetupPasswordPanel.Controls.Add(this.SetupPasswordCancelButton);
            this.SetupPasswordPanel.Location = new System.Drawing.Point(343, 294);
            this.SetupPasswordPanel.Name = "SetupPasswordPanel";
            this.SetupPasswordPanel.Size = new System.Drawing.Size(300, 180);
            this.SetupPasswordPanel.TabIndex = 10;
            this.SetupPasswordPanel.Visible = false;
            // 
            // SetupPasswordTitleLabel
            // 
            this.SetupPasswordTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetupPasswordTitleLabel.Location = new System.Drawing.Point(10, 7);
            this.SetupPasswordTitleLabel.Name = "SetupPasswordTitleLabel";
            this.SetupPasswordTitleLabel.Size = new System.Drawing.Size(281, 53);
            this.SetupPasswordTitleLabel.TabIndex = 14;
            this.SetupPasswordTitleLabel.Text = "Deauthorization code needed to access ETC Vault setup";
            this.SetupPasswordTitleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SetupPasswordLabel
            // 
            this.SetupPasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetupPasswordLabel.Location = new System.Drawing.Point(50, 74);
            this.SetupPasswordLabel.Name = "SetupPasswordLabel";
            this.SetupPasswordLabel.Size = new System.Drawing.Size(200, 16);
            this.SetupPasswordLabel.TabIndex = 13;
            this.SetupPasswordLabel.Text = "Deauthorization Code";
            this.SetupPasswordLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SetupPasswordTextBox
            // 
            this.SetupPasswordTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetupPasswordTextBox.Location = new System.Drawing.Point(50, 91);
            this.SetupPasswordTextBox.Name = "SetupPasswordTextBox";
            this.SetupPasswordTextBox.PasswordChar = '*';
            this.SetupPasswordTextBox.Size = new System.Drawing.Size(200, 22);
            this.SetupPasswordTextBox.TabIndex = 2;
            // 
            // SetupPasswordSetupButton
            // 
            this.SetupPasswordSetupButton.AutoSize = true;
            this.SetupPasswordSetupButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetupPasswordSetupButton.Location = new System.Drawing.Point(66, 128);
            this.SetupPasswordSetupButton.Name = "SetupPasswordSetupButton";
            this.SetupPasswordSetupButton.Size = new System.Drawing.Size(75, 26);
            this.SetupPasswordSetupButton.TabIndex = 3;
            this.SetupPasswordSetupButton.Text = "Setup";
            this.SetupPasswordSetupButton.UseVisualStyleBackColor = true;
            this.SetupPasswordSetupButton.Click += new System.EventHandler(this.SetupPasswordSetupButton_Click);
            // 
            // SetupPasswordCancelButton
            // 
            this.SetupPasswordCancelButton.AutoSize = true;
            this.SetupPasswordCancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetupPasswordCancelButton.Location = new System.Drawing.Point(159, 128);
            this.SetupPasswordCancelButton.Name = "SetupPasswordCancelButton";
            this.SetupPasswordCancelButton.Size = new System.Drawing.Size(75, 26);
            this.SetupPasswordCancelButton.TabIndex = 4;
            this.SetupPasswordCancelButton.Text = "Exit";
            this.SetupPasswordCancelButton.UseVisualStyleBackColor = true;
            this.SetupPasswordCancelButton.Click += new System.EventHandler(this.SetupPasswordCancelButton_Click);
            // 
            // WebBrowser
            // 
            this.WebBrowser.Location = new System.Drawing.Point(0, 25);
            this.WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowser.Name = "WebBrowser";
            this.WebBrowser.ScriptErrorsSuppressed = true;
            this.WebBrowser.Size = new System.Drawing.Size(620, 356);
            this.WebBrowser.TabIndex = 0;
            this.WebBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebBrowser_DocumentCompleted);
            this.WebBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.WebBrowser_Navigating);
            this.WebBrowser.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(this.WebBrowser_ProgressChanged);
            this.WebBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.WebBrowser_PreviewKeyDown);
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(5, 450);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(100, 15);
            this.ProgressBar.TabIndex = 0;
            this.ProgressBar.Visible = false;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(216)))), ((int)(((byte)(220)))));
            this.ClientSize = new System.Drawing.Size(649, 481);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.ExitPanel);
            this.Controls.Add(this.OperatingModeGroupBox);
            this.Controls.Add(this.SetupPasswordPanel);
            this.Controls.Add(this.MenuStrip);
            this.Controls.Add(this.ActivatePanel);
            this.Controls.Add(this.ProgramAccessGroupBox);
            this.Controls.Add(this.WebBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Main";
            this.Text = "AlbeTix";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Main_FormClosing);
            this.Load += new System.EventHandler(this.Main_Load);
            this.SizeChanged += new System.EventHandler(this.Main_SizeChanged);
            this.MenuStrip.ResumeLayout(false);
            this.MenuStrip.PerformLayout();
            this.OperatingModeGroupBox.ResumeLayout(false);
            this.OperatingModeGroupBox.PerformLayout();
            this.ProgramAccessGroupBox.ResumeLayout(false);
            this.ExitPanel.ResumeLayout(false);
            this.ActivatePanel.ResumeLayout(false);
            this.ActivatePanel.PerformLayout();
            this.SetupPasswordPanel.ResumeLayout(false);
            this.SetupPasswordPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.MenuStrip MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem FileStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.Timer Timer;
        private System.Windows.Forms.GroupBox OperatingModeGroupBox;
        private System.Windows.Forms.GroupBox ProgramAccessGroupBox;
        private System.Windows.Forms.Panel ExitPanel;
        private System.Windows.Forms.RadioButton ApplicationRadioButton;
        private System.Windows.Forms.Button LogoutButton;
        private System.Windows.Forms.Button ShutdownButton;
        private System.Windows.Forms.Button ExitSetupButton;
        private System.Windows.Forms.RadioButton DedicatedComputerRadioButton;
        private System.Windows.Forms.Button SetModeButton;
        private System.Windows.Forms.Button RemoveButton;
        private System.Windows.Forms.Panel ActivatePanel;
        private System.Windows.Forms.Button GrantAccessButton;
        private System.Windows.Forms.Button CancelGrantAccessButton;
        private System.Windows.Forms.Label CompanyLoginLabel;
        private System.Windows.Forms.TextBox CompanyLoginTextBox;
        private System.Windows.Forms.TextBox PasswordTextBox;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.Button RebootButton;
        private System.Windows.Forms.Panel SetupPasswordPanel;
        private System.Windows.Forms.Label SetupPasswordLabel;
        private System.Windows.Forms.TextBox SetupPasswordTextBox;
        private System.Windows.Forms.Button SetupPasswordSetupButton;
        private System.Windows.Forms.Button SetupPasswordCancelButton;
        private System.Windows.Forms.WebBrowser WebBrowser;
        private System.Windows.Forms.Label GrantAccessTitle;
        private System.Windows.Forms.ToolStripMenuItem AboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem StartupLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PrintStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PrintDialogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PrintPreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PageSetupToolStripMenuItem;
        private System.Windows.Forms.Label SetupPasswordTitleLabel;
        private System.Windows.Forms.LinkLabel LinkKeyCode;
        private System.Windows.Forms.ProgressBar ProgressBar;

        public class OSVersionInfo
        {
            private const uint VER_NT_WORKSTATION = 1;

            public string FullName => "Microsoft " + this.Name
                + (Environment.Is64BitOperatingSystem ? " 64" : " 32") + "-Bit" + GetServicePack()
                + " [Version: " + this.Major.ToString(Thread.CurrentThread.CurrentCulture) + "."
                + this.Minor.ToString(Thread.CurrentThread.CurrentCulture) + "."
                + this.Build.ToString(Thread.CurrentThread.CurrentCulture) + "."
                + this.Revision.ToString(Thread.CurrentThread.CurrentCulture) + "]";
            public string Name { get; set; }
            public int Major { get; set; }
            public int Minor { get; set; }
            public int Build { get; set; }
            public int Revision { get; set; }

            public static OSVersionInfo GetOSVersionInfo()
            {
                return new OSVersionInfo
                {
                    Name = GetOSName(Environment.OSVersion),
                    Major = Environment.OSVersion.Version.Major,
                    Minor = Environment.OSVersion.Version.Minor,
                    Build = Environment.OSVersion.Version.Build,
                    Revision = Environment.OSVersion.Version.Revision
                };
            }

            private static string GetOSName(OperatingSystem osInfo)
            {
                var osName = "Unknown";

                switch (osInfo.Platform)
                {
                    case PlatformID.Win32Windows:
                        osName = ForWin32Windows(osInfo);
                        break;

                    case PlatformID.Win32NT:
                        osName = ForWin32NT(osInfo);
                        break;
                }

                return osName;
            }

            /// <summary>
            /// Windows 10 - Windows 10 / Windows Server 2016, 2019, 2022, 2025
            /// Windows NT 6.3 - Windows 8.1 / Windows Server 2012 R2
            /// Windows NT 6.2 - Windows 8 / Windows Server 2012
            /// Windows NT 6.1 - Windows 7 / Windows Server 2008 R2
            /// Windows NT 6.0 - Windows Vista / Windows Server 2008
            /// Windows NT 5.2 - Windows Server 2003 (R2) / Windows XP
            /// Windows NT 5.1 - Windows XP
            /// Windows NT 5.0 - Windows 2000
            /// Windows NT 4.0 - Windows NT 4.0
            /// Windows NT 3.51 - Windows NT 3.51
            /// </summary>
            private static string ForWin32NT(OperatingSystem osInfo)
            {
                var osName = "Unknown";
                bool isServer = IsServer();

                switch (osInfo.Version.Major)
                {
                    case 3:
                        osName = "Windows NT 3.51";
                        break;

                    case 4:
                        osName = "Windows NT 4.0";
                        break;

                    case 5:
                        switch (osInfo.Version.Minor)
                        {
                            case 0:
                                osName = "Windows 2000";
                                break;

                            case 1:
                                osName = "Windows XP";
                                break;

                            case 2:
                                osName = "Windows "
                                    + (isServer ? "Server 2003"
                                    + (NativeMethods.GetSystemMetrics(NativeMethods.SM_SERVERR2).Equals(0) ? string.Empty : " R2")
                                    : "XP");
                                break;
                        }
                        break;

                    case 6:
                        switch (osInfo.Version.Minor)
                        {
                            case 0:
                                osName = "Windows " + (isServer ? "Server 2008" : "Vista");
                                break;

                            case 1:
                                osName = "Windows " + (isServer ? "Server 2008 R2" : "7");
                                break;

                            case 2:
                                osName = "Windows " + (isServer ? "Server 2012" : "8");
                                break;

                            case 3:
                                osName = "Windows " + (isServer ? "Server 2012 R2" : "8.1");
                                break;
                        }
                        break;

                    case 10:
                        osName = "Windows " + (isServer ? "Server " + (osInfo.Version.Build >= 26100 ? "2025" : osInfo.Version.Build >= 20348 ? "2022" : osInfo.Version.Build >= 17763 ? "2019" : "2016") : "10");
                        break;
                }

                return osName;
            }

            /// <summary>
            /// Windows 95
            /// Windows 98
            /// Windows 98 Second Edition
            /// Windows Me
            /// </summary>
            private static string ForWin32Windows(OperatingSystem osInfo)
            {
                var osName = "Unknown";
                switch (osInfo.Version.Minor)
                {
                    case 0:
                        osName = "Windows 95";
                        break;

                    case 10:
                        if (osInfo.Version.Build == 2222)
                        {
                            osName = "Windows 98 Second Edition";
                        }
                        else
                        {
                            osName = "Windows 98";
                        }
                        break;

                    case 90:
                        osName = "Windows Me";
                        break;
                }

                return osName;
            }

            public static bool IsServer()
            {
                using (var mgmtObject = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                {
                    foreach (System.Management.ManagementObject x in mgmtObject.Get())
                    {
                        uint productType = (uint)x.GetPropertyValue("ProductType");
                        return productType.Equals(VER_NT_WORKSTATION) == false;
                    }
                    return false;
                }
            }

            public static string GetServicePack()
            {
                var osVersionInfo = new OSVERSIONINFO
                {
                    dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO))
                };
                NativeMethods.GetVersionEx(ref osVersionInfo);

                if (!string.IsNullOrEmpty(osVersionInfo.szCSDVersion))
                {
                    return " " + osVersionInfo.szCSDVersion;
                }

                return string.Empty;
            }

            private static class NativeMethods
            {
                public const int SM_SERVERR2 = 89;

                [DllImport("user32.dll")]
                public static extern int GetSystemMetrics(int smIndex);

                [DllImport("kernel32.Dll")]
                public static extern short GetVersionEx(ref OSVERSIONINFO o);
            }

            public struct OSVERSIONINFO
            {
                public int dwOSVersionInfoSize;
                public int dwMajorVersion;
                public int dwMinorVersion;
                public int dwBuildNumber;
                public int dwPlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;
            }
        }
    }
}
