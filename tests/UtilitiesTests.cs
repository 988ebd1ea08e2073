/*
 * Unit tests for the Utilities library: the PayPal form builder, StringCrypto round trips,
 * HtmlParser tag stripping, and control-character removal. Each test calls the public methods
 * directly and checks their exact string results.
 */
using Utilities;
using Xunit;

namespace Cynerel.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void PayPalCartFormHoldsItemsAndBuyer()
        {
            PayPal payPal = new PayPal();
            payPal.PayPalAccountName = "donations@payments.example";
            // AddItem returns the item count, so the first item gets 1 and the second gets 2; that
            // number is the suffix in fields such as quantity_2.
            Assert.Equal(1, payPal.AddItem("Cynerel Donation", "CynerelDonation", 1, 0.99, 0.00));
            Assert.Equal(2, payPal.AddItem("Sticker", "Sticker", 3, 1.50, 0.50));
            payPal.SetBuyerInfo("buyer@mail.example", "Jane", "Sample", "1 Sample Street", "", "Springfield", "MA", "00000", "5550100000");

            string html = payPal.CreateAndSubmitForm("en");

            Assert.StartsWith("<form action='https://www.paypal.com/cgi-bin/webscr' method=post>", html);
            Assert.Contains("name='business' value='donations@payments.example'", html);
            Assert.Contains("name='item_name_1' value='Cynerel Donation'", html);
            Assert.Contains("name='quantity_2' value='3'", html);
            Assert.Contains("name='first_name' value='Jane'", html);
            // The form ends in a script that submits it as soon as the page loads.
            Assert.EndsWith("document.forms[0].submit();</SCRIPT>", html);
        }

        [Fact]
        public void PayPalFormWithoutAccountAnswersInTheGivenLanguage()
        {
            PayPal payPal = new PayPal();
            payPal.AddItem("Cynerel Donation", "CynerelDonation", 1, 0.99, 0.00);

            // With no account name set, the error text follows the language code, matched
            // regardless of case; "nl" falls back to English, and the form is shown inside a
            // textarea.
            Assert.StartsWith("Il y avait un problème avec la forme soumise.", payPal.CreateAndSubmitForm("FR"));
            Assert.StartsWith("There was a problem with the submitted form.", payPal.CreateAndSubmitForm("nl"));
            Assert.Contains("<TEXTAREA COLS=60 ROWS=20><form action=", payPal.CreateAndSubmitForm("es"));
        }

        [Fact]
        public void StringCryptoRoundTrip()
        {
            string encrypted = StringCrypto.EncryptString("s3cret pass");

            Assert.NotEqual("s3cret pass", encrypted);
            Assert.Equal("s3cret pass", StringCrypto.DecryptString(encrypted));
            Assert.Equal("Grüße, Łódź ☃", StringCrypto.DecryptString(StringCrypto.EncryptString("Grüße, Łódź ☃")));
            // Empty input maps to an empty string in both directions instead of going through the
            // cipher.
            Assert.Equal("", StringCrypto.EncryptString(""));
            Assert.Equal("", StringCrypto.DecryptString(""));
        }

        [Fact]
        public void RemoveHtmlStripsKnownTagsAndBlocks()
        {
            HtmlParser parser = new HtmlParser();

            // Known tags are removed whatever their case or attributes, but the text between them
            // stays.
            Assert.Equal("Hello world", parser.RemoveHtml("<p>Hello <B class=\"x\">world</b></p>"));
            // A script block is dropped with its contents, even the tag-like text inside it.
            Assert.Equal("before after", parser.RemoveHtml("before <script type=\"text/javascript\">alert('<b>');</SCRIPT>after"));
            Assert.Equal("a <x>b</x> c", parser.RemoveHtml("a <x>b</x> c"));
            // Unknown tags such as <x> and a lone "<" are kept as text.
            Assert.Equal("1 < 2", parser.RemoveHtml("1 < 2"));
            // Tags passed to the constructor are kept and all other known tags are stripped.
            Assert.Equal("<b>kept</b> dropped", new HtmlParser(new string[] { "B" }).RemoveHtml("<b>kept</b> <i>dropped</i>"));
            Assert.Equal("<a href=\"x\">kept</a> dropped", new HtmlParser(new string[] { "A" }).RemoveHtml("<a href=\"x\">kept</a> <b>dropped</b>"));
        }

        [Fact]
        public void RemoveControlCharsKeepsPrintableText()
        {
            Assert.Equal("Title one", StringFunctions.RemoveControlChars("Title\r\n\t one\u0007"));
            Assert.Null(StringFunctions.RemoveControlChars(null));
        }
    }
}
