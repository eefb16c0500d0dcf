/*
 * Checks MetaServe's help lookups: SetList returns the XML set for a key, and TipsAsTreeNode turns
 * it into a tree of nodes. Each lookup runs through From, which sets the current folder so the
 * help file is found there, or is absent.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class HelpTipTests
	{
		/// <summary>Runs the lookups from the given folder: the help file is read relative to the
		/// current folder, as the program is started from its own.</summary>
		static void From(string folder, Action lookups)
		{
			string before = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			// The finally block restores the folder even when an assertion throws, since the
			// current folder is shared by the whole process.
			try { lookups(); }
			finally { Environment.CurrentDirectory = before; }
		}

		[Fact]
		public void HelpSetOfAKeyIsReadFromTheHelpFile()
		{
			From(AppDomain.CurrentDomain.BaseDirectory, delegate
			{
				MetaServe metaServe = new MetaServe();
				XmlNode helpSet = metaServe.SetList("Help");
				Assert.Equal("Help", helpSet.Attributes["key"].Value);
				Assert.Equal("Opens the help for this window.", helpSet.SelectSingleNode("description").InnerText.Trim());

				TreeNode tips = metaServe.TipsAsTreeNode("Help");
				Assert.Equal(new[] { "description", "learnlinks" }, new[] { tips.Nodes[0].Text, tips.Nodes[1].Text });
				Assert.Equal("learnlink:Help home page", tips.Nodes[1].Nodes[0].Text);
				// Each learn link becomes a child node whose text joins the prefix and the title,
				// and whose Tag keeps the link's id.
				Assert.Equal("help.home", tips.Nodes[1].Nodes[0].Tag);
			});
		}

		[Fact]
		public void UnknownKeysGetTheUnavailableSetAndAMissingFileGivesNothing()
		{
			From(AppDomain.CurrentDomain.BaseDirectory, delegate
			{
				MetaServe metaServe = new MetaServe();
				Assert.Equal("unavailable", metaServe.SetList("Apply").Attributes["key"].Value);
				// Quotes in a key are part of the key, not of the query.
				Assert.Equal("unavailable", metaServe.SetList("it's \"OK\"").Attributes["key"].Value);
				// Pasted into an XPath query as text, this key would widen the condition. Getting
				// the unavailable set shows that it is matched literally.
				Assert.Equal("unavailable", metaServe.SetList("OK' or @key='Help").Attributes["key"].Value);
			});
			string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			From(empty, delegate
			{
				MetaServe metaServe = new MetaServe();
				// In a folder without the help file no set is found, so SetList gives null and
				// TipsAsTreeNode gives an empty node.
				Assert.Null(metaServe.SetList("Help"));
				Assert.Equal(0, metaServe.TipsAsTreeNode("Help").Nodes.Count);
			});
			Directory.Delete(empty);
		}
	}
}
