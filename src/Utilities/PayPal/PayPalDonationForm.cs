/*
 * Defines a designer-built form with a single Send button, backed by one PayPal object that the
 * form creates. The constructor shows the result of CreateAndSubmitForm before the user can click
 * anything. Each click adds a fixed item and buyer details to that same object and shows the
 * result again.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Utilities
{
[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
public class PayPalDonationForm : System.Windows.Forms.Form
{
	public PayPalDonationForm()
	{
		// The field is cleared first and set only after InitializeComponent, so the click handler
		// wired during layout relies on clicks arriving after construction.
		myPayPal = null;
		// This call is required by the Windows Form Designer.
		InitializeComponent();
		myPayPal = new PayPal();
		myPayPal.PayPalAccountName = "donations@payments.example";
        MessageBox.Show(myPayPal.CreateAndSubmitForm("en"));
		// Add any initialization after the InitializeComponent() call

	}
	//Form overrides dispose to clean up the component list.
	[System.Diagnostics.DebuggerNonUserCode()]
	protected override void Dispose(bool disposing)
	{
		// components is never assigned in this class, so only the base Dispose runs.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	//Required by the Windows Form Designer
	private System.ComponentModel.IContainer components;
	private PayPal myPayPal;

	//NOTE: The following procedure is required by the Windows Form Designer
	//It can be modified using the Windows Form Designer.  
	//Do not modify it using the code editor.
	[System.Diagnostics.DebuggerStepThrough()]
	private void InitializeComponent()
	{
        this.sendButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        //
        //sendButton
        //
        this.sendButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.sendButton.Location = new System.Drawing.Point(303, 12);
        this.sendButton.Name = "sendButton";
        this.sendButton.Size = new System.Drawing.Size(75, 23);
        this.sendButton.TabIndex = 0;
        this.sendButton.Text = "&Send";
        this.sendButton.UseVisualStyleBackColor = true;
        //
        //PayPalDonationForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(381, 218);
        this.Controls.Add(this.sendButton);
        this.ForeColor = System.Drawing.Color.Navy;
        this.Name = "PayPalDonationForm";
        this.Text = "Donation Form";
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Setting the button moves the Click handler from the old button to the new one, so the
    /// assignment in InitializeComponent is what wires sendButton_Click. Synchronized locks the
    /// instance while handlers are swapped.
    /// </summary>
    internal virtual Button sendButton
    {
        get
        {
            return withEventsField_sendButton;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        set
        {
            if (withEventsField_sendButton != null)
            {
                withEventsField_sendButton.Click -= sendButton_Click;
            }
            withEventsField_sendButton = value;
            if (withEventsField_sendButton != null)
            {
                withEventsField_sendButton.Click += sendButton_Click;
            }
        }
    }
    private Button withEventsField_sendButton;

    private void sendButton_Click(object sender, EventArgs e)
    {
        // The same myPayPal instance serves every click and the constructor call.
        myPayPal.AddItem("Cynerel Donation", "CynerelDonation", 1, 0.99, 0.00);
        myPayPal.SetBuyerInfo("buyer@mail.example", "Jane", "Sample", "1 Sample Street", "", "Springfield", "MA", "00000", "5550100000");
        MessageBox.Show(myPayPal.CreateAndSubmitForm("en"));
    }
}
}
