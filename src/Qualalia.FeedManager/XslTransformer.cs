/*
 * Loads an XSL style sheet once and applies it to XML that is read from a URL or a stream. The URL
 * overloads fetch the whole body through WebFunctions and pass it to the stream overload, which
 * parses the input and loads the transform output into a new XmlDocument. Each call replaces the
 * documents and reader held in the fields, so only the latest result is kept.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Security;
using Qualalia.FeedManager;

namespace Qualalia.FeedManager
{
  public class XslTransformer
  {
    private XmlDocument xmlDocument;
    private XmlDocument xmlOutput;
    private XmlReader xmlReader;
    private XslTransform xslTransform;

    public XslTransformer(string xslFilePath)
    {
      CommonConstructorCode(xslFilePath);
    }

    private void CommonConstructorCode(string xslFilePath)
    {
      xslTransform = new XslTransform();
      this.LoadXslFile(xslFilePath);
    }

    public void LoadXslFile(string xslFilePath)
    {
      try
      {
        xslTransform.Load(xslFilePath);
      }
      catch (XsltCompileException e)
      {
        throw e;
      }
      catch (SecurityException e)
      {
        throw e;
      }
    }

    public void Transform(string url)
    {
      try
      {
        // Empty credentials mean none are sent; the transformed document is discarded by this
        // overload.
        this.Transform(url, string.Empty, string.Empty);
      }
      catch (XmlException e)
      {
        throw e;
      }
    }
    public XmlDocument Transform(string url, string username, string password)
    {
      try
      {
        using (Stream stream = WebFunctions.GetResponseStream(url, username, password))
          return Transform(stream);
      }
      catch (XmlException xmlE)
      {
        throw xmlE;
      }
    }

    public XmlDocument Transform(Stream stream)
    {
      xmlDocument = new XmlDocument();
      // With no resolver, external DTDs and entities named in the input are not fetched while it
      // loads.
      xmlDocument.XmlResolver = null;
      xmlOutput = new XmlDocument();

      xmlDocument.Load(stream);

      // The output is read through an XmlReader and loaded into a separate document; an empty
      // XsltArgumentList passes no parameters to the style sheet.
      xmlReader = xslTransform.Transform(xmlDocument, new XsltArgumentList());

      xmlOutput.Load(xmlReader);

      return xmlOutput;
    }
  }
}
