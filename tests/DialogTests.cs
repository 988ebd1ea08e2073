/*
 * Answers every Windows Forms form that opens while a modal call runs, and uses this to walk the
 * donation dialog through to its cart form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Utilities;
using Xunit;

namespace Cynerel.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Runs show while a timer hands each form that opens to answer, once, and closes it;
        /// answer runs outside the tick, so forms it opens are answered too.
        /// </summary>
        internal static List<Form> WithForms(Action show, Action<Form> answer)
        {
            List<Form> seen = new List<Form>();
            using (Timer timer = new Timer())
            {
                // The Windows Forms timer ticks on the UI thread, so it keeps firing inside the
                // modal loop that show starts.
                timer.Interval = 300;
                timer.Tick += delegate
                {
                    // Only visible forms not seen before are taken, so each form is answered once
                    // even though it stays open until its queued close runs.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !seen.Contains(f)).ToList())
                    {
                        seen.Add(form);
                        form.BeginInvoke((Action)delegate { answer(form); form.Close(); });
                    }
                };
                timer.Start();
                show();
            }
            return seen;
        }

        [Fact]
        public void DonationDialogShowsTheCartFormAndTakesTheDonation()
        {
            PayPalDonationForm donation = null;
            List<Form> seen = WithForms(() => { donation = new PayPalDonationForm(); donation.ShowDialog(); }, form => { if (form == donation) ((Button)form.Controls["sendButton"]).PerformClick(); });

            // Three forms open in turn: one whose only control reads OK, then the donation form,
            // then the form opened by sendButton, whose cart text is read from its non-public
            // msgbox_text field.
            Assert.Equal(3, seen.Count);
            Assert.Equal("OK", seen[0].Controls.Cast<Control>().Single().Text);
            Assert.Same(donation, seen[1]);
            Assert.Equal("Donation Form", donation.Text);
            string cart = (string)seen[2].GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(seen[2]);
            Assert.Contains("name='amount_1' value='0.99'", cart);
            Assert.Contains("Cynerel Donation", cart);
        }
    }
}
