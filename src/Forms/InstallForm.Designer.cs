namespace ObdaVio.Forms;

partial class InstallForm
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
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallForm));
        txtLicenseKey = new TextBox();
        lblMessage = new Label();
        label1 = new Label();
        btnInstall = new Button();
        labelSellaviaInstalled = new Label();
        btnRepair = new Button();
        label2 = new Label();
        progressBar = new ProgressBar();
        panelLoading = new Panel();
        label3 = new Label();
        progressBar1 = new ProgressBar();
        btnCleanUninstall = new Button();
        panelLoading.SuspendLayout();
        SuspendLayout();
        // 
        // txtLicenseKey
        // 
        txtLicenseKey.Location = new Point(113, 16);
        txtLicenseKey.Name = "txtLicenseKey";
        txtLicenseKey.Size = new Size(301, 23);
        txtLicenseKey.TabIndex = 8;
        // 
        // lblMessage
        // 
        lblMessage.AutoSize = true;
        lblMessage.ForeColor = Color.Red;
        lblMessage.Location = new Point(15, 113);
        lblMessage.MaximumSize = new Size(440, 0);
        lblMessage.Name = "lblMessage";
        lblMessage.Size = new Size(80, 15);
        lblMessage.TabIndex = 11;
        lblMessage.Text = "labelError Test";
        lblMessage.Visible = false;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Font = new Font("Segoe UI", 10F);
        label1.Location = new Point(15, 16);
        label1.Name = "label1";
        label1.Size = new Size(79, 19);
        label1.TabIndex = 9;
        label1.Text = "License Key";
        // 
        // btnInstall
        // 
        btnInstall.Location = new Point(294, 52);
        btnInstall.Name = "btnInstall";
        btnInstall.Size = new Size(120, 23);
        btnInstall.TabIndex = 10;
        btnInstall.Text = "Install";
        btnInstall.UseVisualStyleBackColor = true;
        btnInstall.Click += btnInstall_Click;
        // 
        // labelSellaviaInstalled
        // 
        labelSellaviaInstalled.AutoSize = true;
        labelSellaviaInstalled.Font = new Font("Segoe UI", 10F);
        labelSellaviaInstalled.Location = new Point(15, 50);
        labelSellaviaInstalled.Name = "labelSellaviaInstalled";
        labelSellaviaInstalled.Size = new Size(325, 19);
        labelSellaviaInstalled.TabIndex = 12;
        labelSellaviaInstalled.Text = "Sellavia is already installed. Do you want to repair it?";
        // 
        // btnRepair
        // 
        btnRepair.Location = new Point(294, 84);
        btnRepair.Name = "btnRepair";
        btnRepair.Size = new Size(120, 23);
        btnRepair.TabIndex = 13;
        btnRepair.Text = "Repair";
        btnRepair.UseVisualStyleBackColor = true;
        btnRepair.Click += btnRepair_Click;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.ForeColor = Color.Red;
        label2.Location = new Point(15, 84);
        label2.Name = "label2";
        label2.Size = new Size(57, 15);
        label2.TabIndex = 14;
        label2.Text = "labelError";
        label2.Visible = false;
        // 
        // progressBar
        // 
        progressBar.Cursor = Cursors.WaitCursor;
        progressBar.ForeColor = SystemColors.ActiveCaption;
        progressBar.Location = new Point(17, 84);
        progressBar.MarqueeAnimationSpeed = 25;
        progressBar.Name = "progressBar";
        progressBar.Size = new Size(260, 23);
        progressBar.Step = 30;
        progressBar.Style = ProgressBarStyle.Marquee;
        progressBar.TabIndex = 15;
        progressBar.Visible = false;
        // 
        // panelLoading
        // 
        panelLoading.Controls.Add(label3);
        panelLoading.Controls.Add(progressBar1);
        panelLoading.Location = new Point(12, 7);
        panelLoading.Name = "panelLoading";
        panelLoading.Size = new Size(418, 127);
        panelLoading.TabIndex = 16;
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Font = new Font("Segoe UI", 10F);
        label3.Location = new Point(132, 30);
        label3.Name = "label3";
        label3.Size = new Size(148, 19);
        label3.TabIndex = 19;
        label3.Text = "Getting things ready ...";
        // 
        // progressBar1
        // 
        progressBar1.Cursor = Cursors.WaitCursor;
        progressBar1.ForeColor = SystemColors.ActiveCaption;
        progressBar1.Location = new Point(80, 65);
        progressBar1.MarqueeAnimationSpeed = 25;
        progressBar1.Name = "progressBar1";
        progressBar1.Size = new Size(258, 23);
        progressBar1.Step = 30;
        progressBar1.Style = ProgressBarStyle.Marquee;
        progressBar1.TabIndex = 18;
        // 
        // btnCleanUninstall
        // 
        btnCleanUninstall.Location = new Point(294, 113);
        btnCleanUninstall.Name = "btnCleanUninstall";
        btnCleanUninstall.Size = new Size(120, 23);
        btnCleanUninstall.TabIndex = 17;
        btnCleanUninstall.Text = "Clean Uninstall";
        btnCleanUninstall.UseVisualStyleBackColor = true;
        btnCleanUninstall.Visible = false;
        btnCleanUninstall.Click += btnCleanUninstall_Click;
        // 
        // InstallForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.Control;
        ClientSize = new Size(442, 146);
        Controls.Add(panelLoading);
        Controls.Add(btnInstall);
        Controls.Add(progressBar);
        Controls.Add(label2);
        Controls.Add(labelSellaviaInstalled);
        Controls.Add(txtLicenseKey);
        Controls.Add(lblMessage);
        Controls.Add(label1);
        Controls.Add(btnRepair);
        Controls.Add(btnCleanUninstall);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Icon = (Icon)resources.GetObject("$this.Icon");
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "InstallForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Sellavia Setup";
        FormClosing += formObdaVio_FormClosing;
        Load += InstallForm_Load;
        panelLoading.ResumeLayout(false);
        panelLoading.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private TextBox txtLicenseKey;
    private Label lblMessage;
    private Label label1;
    private Button btnInstall;
    private Label labelSellaviaInstalled;
    private Button btnRepair;
    private Label label2;
    private ProgressBar progressBar;
    private Panel panelLoading;
    private Label label3;
    private ProgressBar progressBar1;
    private Button btnCleanUninstall;
}
