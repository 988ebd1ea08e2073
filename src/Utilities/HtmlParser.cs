/*
 * Strips known HTML tags from text while leaving other text, including stray angle brackets, in
 * place. Tag names are looked up in semicolon-delimited lists, and an opening tag from the block
 * list removes everything up to and including its closing tag. The optional constructor argument
 * takes names out of the list, so those tags are kept.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Utilities
{
public class HtmlParser
	{
		/// <summary>
		/// Each name is wrapped in semicolons, so a lookup of ";B;" matches only B and never BASE
		/// or BODY.
		/// </summary>
		private string TAGLIST;
		/// <summary>
		/// An opening tag from this list removes its whole element, content included.
		/// </summary>
		private const string BLOCKTAGLIST = ";APPLET;EMBED;FRAMESET;HEAD;NOFRAMES;NOSCRIPT;OBJECT;SCRIPT;STYLE;";
		public HtmlParser()
		{
			TAGLIST = ";!--;!DOCTYPE;A;ACRONYM;ADDRESS;APPLET;AREA;B;BASE;BASEFONT;BGSOUND;BIG;BLOCKQUOTE;BODY;BR;BUTTON;CAPTION;CENTER;CITE;CODE;COL;COLGROUP;COMMENT;DD;DEL;DFN;DIR;DIV;DL;DT;EM;EMBED;FIELDSET;FONT;FORM;FRAME;FRAMESET;HEAD;H1;H2;H3;H4;H5;H6;HR;HTML;I;IFRAME;IMG;INPUT;INS;ISINDEX;KBD;LABEL;LAYER;LAGEND;LI;LINK;LISTING;MAP;MARQUEE;MENU;META;NOBR;NOFRAMES;NOSCRIPT;OBJECT;OL;OPTION;P;PARAM;PLAINTEXT;PRE;Q;S;SAMP;SCRIPT;SELECT;SMALL;SPAN;STRIKE;STRONG;STYLE;SUB;SUP;TABLE;TBODY;TD;TEXTAREA;TFOOT;TH;THEAD;TITLE;TR;TT;U;UL;VAR;WBR;XMP;";
		}

		public HtmlParser(string[] keepTags)
		{
			TAGLIST = ";!--;!DOCTYPE;A;ACRONYM;ADDRESS;APPLET;AREA;B;BASE;BASEFONT;BGSOUND;BIG;BLOCKQUOTE;BODY;BR;BUTTON;CAPTION;CENTER;CITE;CODE;COL;COLGROUP;COMMENT;DD;DEL;DFN;DIR;DIV;DL;DT;EM;EMBED;FIELDSET;FONT;FORM;FRAME;FRAMESET;HEAD;H1;H2;H3;H4;H5;H6;HR;HTML;I;IFRAME;IMG;INPUT;INS;ISINDEX;KBD;LABEL;LAYER;LAGEND;LI;LINK;LISTING;MAP;MARQUEE;MENU;META;NOBR;NOFRAMES;NOSCRIPT;OBJECT;OL;OPTION;P;PARAM;PLAINTEXT;PRE;Q;S;SAMP;SCRIPT;SELECT;SMALL;SPAN;STRIKE;STRONG;STYLE;SUB;SUP;TABLE;TBODY;TD;TEXTAREA;TFOOT;TH;THEAD;TITLE;TR;TT;U;UL;VAR;WBR;XMP;";
			if (keepTags != null)
			{
                for (int i = 0; i < keepTags.Length; i++)
                {
                    // For example, keepTags {"B"} turns ";AREA;B;BASE;" into ";AREA;BASE;".
                    // Replace is case-sensitive, so "b" would remove nothing, although lookups in
                    // RemoveHtml ignore case.
                    TAGLIST = TAGLIST.Replace(";" + keepTags[i] + ";", ";");
                }
			}
		}

		public string RemoveHtml(string strText)
		{
			bool blnIsOpeningTag;
			bool blnTagKnown;
			int intPosTagEnd;
			int intPosTagStart;
			int intPosSpace;
			string strResult = "";
			string strThisTag = "";
			// InStr is 1-based and gives 0 when nothing is found, so text without '<' is returned
			// unchanged.
			intPosTagStart = Strings.InStr(strText, "<", CompareMethod.Binary);
			while (intPosTagStart > 0)
			{
				intPosTagEnd = Strings.InStr(intPosTagStart + 1, strText, ">", CompareMethod.Binary);
				if (intPosTagEnd > 0)
				{
					// For "<a href=x>", this takes "a href=x", and the cut at the first space
					// below leaves "a".
					strThisTag = checked(Strings.Mid(strText, intPosTagStart + 1, intPosTagEnd - intPosTagStart - 1));
					// CR and LF become spaces so that a name followed by a line break is still cut
					// at the right place.
					strThisTag = Strings.Replace(Strings.Replace(strThisTag, "\r", " ", 1, -1, CompareMethod.Binary), "\n", " ", 1, -1, CompareMethod.Binary);
					intPosSpace = Strings.InStr(strThisTag, " ", CompareMethod.Binary);
					if (intPosSpace > 0)
					{
						strThisTag = Strings.Left(strThisTag, checked(intPosSpace - 1));
					}
                    if (Operators.CompareString(Strings.Left(strThisTag, 1), "/", false) == 0)
					{
						strThisTag = Strings.Mid(strThisTag, 2);
						blnIsOpeningTag = false;
					}
					else
					{
						blnIsOpeningTag = true;
					}
					// CompareMethod.Text makes the lookup ignore case, so "a" matches ";A;". An
					// empty name, as in "1 < 2 > 0", builds ";;", which never matches, so that
					// text is kept.
					if (Strings.InStr(1, TAGLIST, ";" + strThisTag + ";", CompareMethod.Text) > 0)
					{
                        //Remove Tag
						blnTagKnown = true;
						if (blnIsOpeningTag)
						{
							if (Strings.InStr(1, BLOCKTAGLIST, ";" + strThisTag + ";", CompareMethod.Text) > 0)
							{
                                //Remove whole block
								intPosTagEnd = Strings.Len(strText);
                                // This looks for the closing tag after the opening '<' and then
                                // for its '>'. If no closing tag is found, the end stays at Len,
                                // and the rest of the text is dropped.
                                intPosSpace = Strings.InStr(intPosTagStart + 1, strText, "</" + strThisTag, CompareMethod.Text);
								if (intPosSpace > 0)
								{
                                    intPosSpace = Strings.InStr(intPosSpace + 1, strText, ">", CompareMethod.Binary);
								}
								if (intPosSpace > 0)
								{
									intPosTagEnd = intPosSpace;
								}
							}
						}
					}
					else
					{
						blnTagKnown = false;
					}
					// For a known tag, the text before '<' is kept and everything through the
					// tag's '>' is dropped.
					if (blnTagKnown)
					{
						strResult += Strings.Left(strText, checked(intPosTagStart - 1));
						strText = Strings.Mid(strText, checked(intPosTagEnd + 1));
					}
					else
					{
						// For an unknown tag, only the '<' is passed through, and scanning resumes
						// right after it, so its contents are still searched for tags.
						strResult += Strings.Left(strText, intPosTagStart);
						strText = Strings.Mid(strText, checked(intPosTagStart + 1));
					}
				}
				else
				{
					// A '<' with no later '>' ends the scan, with the remaining text kept as it
					// is.
					strResult += strText;
					strText = "";
				}
				intPosTagStart = Strings.InStr(strText, "<", CompareMethod.Binary);
			}
			strResult += strText;
            return strResult;
		}
	}
}
