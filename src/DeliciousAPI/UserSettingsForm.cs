/*
 * Modal dialog for the account's user name and password, which RequestService shows when a stored
 * credential is empty. Enter triggers OK and Escape triggers Cancel; OK copies both boxes into
 * Settings.Default before the dialog closes, and saving is left to the caller.
 */
using System;
using System.Windows.Forms;
using DeliciousAPI.Properties;

namespace DeliciousAPI
{
public class UserSettingsForm : System.Windows.Forms.Form
{
	public UserSettingsForm()
	{
		// This call is required by the Windows Form Designer.
		InitializeComponent();
	}
	//Form overrides dispose to clean up the component list.
	[System.Diagnostics.DebuggerNonUserCode()]
	protected override void Dispose(bool disposing)
	{
		// Disposes the designer's container only on an explicit dispose.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	//Required by the Windows Form Designer
	private System.ComponentModel.IContainer components;

	//NOTE: The following procedure is required by the Windows Form Designer
	//It can be modified using the Windows Form Designer.  
	//Do not modify it using the code editor.
	[System.Diagnostics.DebuggerStepThrough()]
	private void InitializeComponent()
	{
        this.userNameLabel = new System.Windows.Forms.Label();
        this.userNameTextBox = new System.Windows.Forms.TextBox();
        this.passwordLabel = new System.Windows.Forms.Label();
        this.passwordTextBox = new System.Windows.Forms.TextBox();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        //
        //userNameLabel
        //
        this.userNameLabel.AutoSize = true;
        this.userNameLabel.Location = new System.Drawing.Point(12, 15);
        this.userNameLabel.Name = "userNameLabel";
        this.userNameLabel.Size = new System.Drawing.Size(61, 13);
        this.userNameLabel.TabIndex = 0;
        this.userNameLabel.Text = "&User name:";
        //
        //userNameTextBox
        //
        this.userNameTextBox.Location = new System.Drawing.Point(90, 12);
        this.userNameTextBox.Name = "userNameTextBox";
        this.userNameTextBox.Size = new System.Drawing.Size(180, 20);
        this.userNameTextBox.TabIndex = 1;
        //
        //passwordLabel
        //
        this.passwordLabel.AutoSize = true;
        this.passwordLabel.Location = new System.Drawing.Point(12, 41);
        this.passwordLabel.Name = "passwordLabel";
        this.passwordLabel.Size = new System.Drawing.Size(56, 13);
        this.passwordLabel.TabIndex = 2;
        this.passwordLabel.Text = "&Password:";
        //
        //passwordTextBox
        //
        this.passwordTextBox.Location = new System.Drawing.Point(90, 38);
        this.passwordTextBox.Name = "passwordTextBox";
        this.passwordTextBox.Size = new System.Drawing.Size(180, 20);
        this.passwordTextBox.TabIndex = 3;
        this.passwordTextBox.UseSystemPasswordChar = true;
        //
        //okButton
        //
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(114, 70);
        this.okButton.Name = "okButton";
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.TabIndex = 4;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        //
        //cancelButton
        //
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(195, 70);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new System.Drawing.Size(75, 23);
        this.cancelButton.TabIndex = 5;
        this.cancelButton.Text = "Cancel";
        this.cancelButton.UseVisualStyleBackColor = true;
        //
        //UserSettingsForm
        //
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(282, 105);
        this.Controls.Add(this.userNameLabel);
        this.Controls.Add(this.userNameTextBox);
        this.Controls.Add(this.passwordLabel);
        this.Controls.Add(this.passwordTextBox);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "UserSettingsForm";
        this.Text = "del.icio.us Account";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.Windows.Forms.Label userNameLabel;
    private System.Windows.Forms.TextBox userNameTextBox;
    private System.Windows.Forms.Label passwordLabel;
    private System.Windows.Forms.TextBox passwordTextBox;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;

    private void okButton_Click(object sender, EventArgs e)
    {
        // Runs before ShowDialog returns OK, since the button's DialogResult closes the form after
        // the click.
        Settings.Default.DeliciousUserName = userNameTextBox.Text;
        Settings.Default.DeliciousPassword = passwordTextBox.Text;
    }
}
}
