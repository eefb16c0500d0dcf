// The host's help viewer and its actions; stands in for the host program's help (its help file and viewer); not part of the product.
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;

namespace LANDEFEN.Host
{
	/// <summary>
	/// The help: the topics of help\HelpTopics.xml beside the program, listed on the left (the
	/// contents), with the text of the chosen topic on the right. The help actions open it at the
	/// topic they ask for.
	/// </summary>
	public class HelpViewer : Form
	{
		private const string kContents = "Contents";

		private static HelpViewer msViewer;

		private readonly ListBox mTopics;
		private readonly TextBox mText;

		private class Topic
		{
			public string ID;
			public string Title;
			public string Text;

			public override string ToString()
			{
				return Title;
			}
		}

		public HelpViewer()
		{
			Text = "Help";
			ClientSize = new System.Drawing.Size(560, 320);
			StartPosition = FormStartPosition.CenterScreen;
			mText = new TextBox();
			mText.Multiline = true;
			mText.ReadOnly = true;
			mText.WordWrap = true;
			mText.Dock = DockStyle.Fill;
			mTopics = new ListBox();
			mTopics.Dock = DockStyle.Left;
			mTopics.Width = 200;
			mTopics.SelectedIndexChanged += delegate { ShowTopic(mTopics.SelectedItem as Topic); };
			Controls.Add(mText);
			Controls.Add(mTopics);
			ActiveControl = mTopics;

			XmlDocument help = new XmlDocument();
			help.Load(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help"), "HelpTopics.xml"));
			foreach (XmlElement e in help.DocumentElement.SelectNodes("topic"))
			{
				Topic topic = new Topic();
				topic.ID = e.GetAttribute("id");
				topic.Title = e.GetAttribute("title");
				topic.Text = e.InnerText;
				mTopics.Items.Add(topic);
			}
		}

		private void ShowTopic(Topic topic)
		{
			if (topic != null)
			{
				Text = "Help - " + topic.Title;
				mText.Text = topic.Text;
			}
		}

		/// <summary>Selects the topic with the ID; an ID the help lacks is reported in the text.</summary>
		private void SelectTopic(string id)
		{
			foreach (Topic topic in mTopics.Items)
			{
				if (topic.ID == id)
				{
					mTopics.SelectedItem = topic;
					return;
				}
			}
			mTopics.SelectedIndex = -1;
			Text = "Help - " + id;
			mText.Text = "The help has no topic \"" + id + "\".";
		}

		/// <summary>Opens the help at the topic, in front of the window that asked for it.</summary>
		[ActionDesc(ID = "Action.Help.ShowHelpTopic", UIName = "Help Topic", Description = "Shows a topic of the help",
			CategoryID = "Category.Actions.Help", Public = false)]
		public static void ShowHelpTopic(string topicId)
		{
			// A new window each time: one made before a modal dialog opened cannot be used while
			// that dialog is open. The old one is disposed: Mono ignores Close on a form that the
			// dialog has disabled.
			Form owner = Form.ActiveForm;
			if (owner == null || owner == msViewer)
			{
				owner = App.TopLevelForm;
			}
			if (msViewer != null && !msViewer.IsDisposed)
			{
				msViewer.Dispose();
			}
			msViewer = new HelpViewer();
			msViewer.Owner = owner;
			msViewer.SelectTopic(topicId);
			msViewer.Show();
			msViewer.Activate();
		}

		[ActionDesc(ID = "Action.Help.Help", UIName = "Help", MenuItemName = "&Help Topics", Description = "Opens the help at its contents",
			CategoryID = "Category.Actions.Help")]
		public static void ShowHelp()
		{
			ShowHelpTopic(kContents);
		}

		[ActionDesc(ID = "Action.Help.QuickStartGuide", UIName = "Quick Start Guide", MenuItemName = "Quick &Start Guide",
			Description = "Opens the help's quick start guide", CategoryID = "Category.Actions.Help")]
		public static void ShowQuickStartGuide()
		{
			ShowHelpTopic("QuickStartGuide");
		}
	}
}
