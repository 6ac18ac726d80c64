/*
 * Keeps one on/off setting in an XML file. LoadPreferences records the path and walks the root's
 * child elements to read the setting. SavePreferences reloads that same file, rewrites the
 * matching element's text and saves it, so Load must run first to set the path.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;

namespace DravaZa.Common
{
	public class Preferences
	{
		public bool IsSuggestFirmwareUpdateEnabled { get; set; }

		#region Filesystem
		
		public string FilePath { get; private set; }

		#endregion

		public Preferences()
		{
			// Stays true when the loaded file has no matching element.
			IsSuggestFirmwareUpdateEnabled = true;
		}

		public void LoadPreferences(string filePath)
		{
			FilePath = filePath;

			XDocument d = XDocument.Load(FilePath);
			XPathNavigator n = d.CreateNavigator();
			// The first move goes down to the top node and the second to its first child;
			// MoveToNext then walks that child's siblings.
			n.MoveToFirstChild();
			n.MoveToFirstChild();
			do
			{
				if (n.NodeType == XPathNodeType.Element)
				{
					switch (n.LocalName)
					{
						case "IsSuggestFirmwareUpdateEnabled":
							// Only text equal to "true" after trimming and ignoring case turns the
							// setting on; any other text, or none, turns it off.
							IsSuggestFirmwareUpdateEnabled = (n.SelectSingleNode("./text()")?.Value.Trim().ToLower() == "true");
							break;
					}
				}
			} while (n.MoveToNext());
		}

		public void SavePreferences()
		{
			XDocument d = XDocument.Load(FilePath);
			XPathNavigator n = d.CreateNavigator();
			n.MoveToFirstChild();
			n.MoveToFirstChild();
			do
			{
				if (n.NodeType == XPathNodeType.Element)
				{
					switch (n.LocalName)
					{
						case "IsSuggestFirmwareUpdateEnabled":
							((XElement)n.UnderlyingObject).Value = IsSuggestFirmwareUpdateEnabled.ToString().ToLower();
							break;
					}
				}

			} while (n.MoveToNext());

			d.Save(FilePath);
		}
	}
}
