// Stand-in for the COM automation of a Windows web browser (SHDocVw and mshtml), a renderer that
// is not rebuilt here. It loads the page the URL names (a file, or a server on this machine),
// finds its elements, raises DocumentComplete, and writes each input value a caller sets to
// standard output as name=value, so a run shows what was filled. Nothing is drawn.
using System;
using System.Collections;
using System.Linq;
using System.Net;
using HtmlAgilityPack;

namespace SHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);

	public delegate void DWebBrowserEvents2_OnQuitEventHandler();

	public class InternetExplorer
	{
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public event DWebBrowserEvents2_OnQuitEventHandler OnQuit;

		public bool Visible { get; set; }

		public object Document { get; private set; }

		public void Navigate(string url)
		{
			using (WebClient client = new WebClient())
			{
				Document = new mshtml.HTMLDocument(client.DownloadString(url));
			}
			object location = url;
			if (DocumentComplete != null)
			{
				DocumentComplete(this, ref location);
			}
		}

		public void Quit()
		{
			Visible = false;
			if (OnQuit != null)
			{
				OnQuit();
			}
		}
	}
}

namespace mshtml
{
	public interface DispHTMLDocument
	{
		IEnumerable getElementsByTagName(string v);
	}

	public interface IHTMLInputElement
	{
		string name { get; }

		string value { get; set; }
	}

	public class HTMLDocument : DispHTMLDocument
	{
		private readonly HtmlDocument document = new HtmlDocument();

		public HTMLDocument(string html)
		{
			document.LoadHtml(html);
		}

		public IEnumerable getElementsByTagName(string v)
		{
			return document.DocumentNode.Descendants(v.ToLowerInvariant()).Select(node => new HTMLInputElement(node)).ToList();
		}
	}

	public class HTMLInputElement : IHTMLInputElement
	{
		private readonly HtmlNode node;

		public HTMLInputElement(HtmlNode node)
		{
			this.node = node;
		}

		public string name
		{
			get { return node.GetAttributeValue("name", null); }
		}

		public string value
		{
			get { return node.GetAttributeValue("value", null); }
			set
			{
				node.SetAttributeValue("value", value);
				Console.WriteLine("{0}={1}", name, value);
				Console.Out.Flush();
			}
		}
	}
}
