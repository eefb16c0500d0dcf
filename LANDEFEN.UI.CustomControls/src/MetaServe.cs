/*
 * Answers help queries from an XML file of helpset elements keyed by their key attribute. Each
 * query method first calls InitFile, which opens and parses the file anew into mXmlDoc, then runs
 * an XPath lookup and calls CloseFile in a finally block. When the file cannot be opened, callers
 * get null, a lone tree node or the text "file unavailable". TipsAsTreeNode turns one helpset into
 * a tree of its child elements, with learnlink entries gathered under a "learnlinks" folder.
 * Action keys and link IDs are inserted into queries through XPathLiteral.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace LANDEFEN.UI.CustomControls
{
    public class MetaServe
    {
        // class vars
        ArrayList mBaseTags = new ArrayList();
        /// <summary>
        /// Replaced by a fresh document on every successful InitFile, so nodes kept across calls
        /// must be clones.
        /// </summary>
        XmlDocument mXmlDoc = new XmlDocument();
        FileStream mFile;
        /// <summary>
        /// These three fields carry state between reader steps in TipsAsTreeNode and keep their
        /// last values across calls.
        /// </summary>
        string mNodeName = "";
        string mNodeID = "";
        string mNodeContents = "";
        /// <summary>
        /// Relative path, so it is resolved against the process's current directory.
        /// </summary>
        string mHelpFileLoc = "help\\metafile.xml"; //default help file

        /// <summary>
        /// Maximum number of learnlink text characters shown in a tree node label.
        /// </summary>
        int mMaxLinkLen = 50;   // text charactors in link preview in Actionview Window
        // methods
        private bool InitFile()
        {
            try
            {
                mFile = File.Open(mHelpFileLoc, FileMode.Open, FileAccess.Read);
                mXmlDoc = new XmlDocument();
                // With no resolver, external resources that the file references, such as a DTD,
                // are not fetched while loading.
                mXmlDoc.XmlResolver = null;
                mXmlDoc.Load(mFile);
                // The stream stays open until CloseFile closes the file handle.
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                // Any failure to open or parse reports false, which callers treat as file
                // unavailable.
                return false;
            }
        }

        private bool CloseFile()
        {
            try
            {
                // Throws NullReferenceException when no file has been opened; that case reports
                // false.
                mFile.Close();
                return true;
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        /// <summary>
        /// Quotes a string as an XPath 1.0 literal, with null treated as empty. Without an
        /// apostrophe it uses single quotes, with an apostrophe but no double quote it uses double
        /// quotes, and with both it builds concat(). For example, a'b"c becomes concat('a', "'",
        /// 'b"c').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        public XmlNode SetList(string actionitem)
        {
            if (InitFile())
            {
                try
                {
                    XmlNode clippedXmlNode;
                    try
                    {
                        // A missing key makes SelectSingleNode return null, so Clone throws
                        // NullReferenceException and the "unavailable" helpset is returned
                        // instead; the deep clone stays valid after mXmlDoc is replaced.
                        clippedXmlNode = mXmlDoc.SelectSingleNode("//helpset[@key=" + XPathLiteral(actionitem) + "]").Clone();
                        return (clippedXmlNode);
                    }
                    catch (System.Xml.XPath.XPathException)
                    {
                        XmlNode unavailableNode;
                        unavailableNode = mXmlDoc.SelectSingleNode("//helpset[@key='unavailable']").Clone();
                        return (unavailableNode);
                    }
                    catch (NullReferenceException)
                    {
                        XmlNode unavailableNode;
                        unavailableNode = mXmlDoc.SelectSingleNode("//helpset[@key='unavailable']").Clone();
                        return (unavailableNode);
                    }
                }
                finally
                {
                    // Runs after the return value has been computed, so the stream is closed on
                    // every path once InitFile has succeeded.
                    CloseFile();
                }

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a tree whose root is named after the action item, or just that root when SetList
        /// gives null.
        /// </summary>
        public TreeNode TipsAsTreeNode(string actionitem)
        {
            XmlNode xnode;
            xnode = this.SetList(actionitem);
            if (xnode != null)
            {
                XmlNodeReader xr = new XmlNodeReader(xnode);
                int maxMLinkLen = 0;
                TreeNode uberNode = new TreeNode(actionitem);
                TreeNode linkFolder = new TreeNode("learnlinks");
                TreeNode tmpNode = new TreeNode();

                while (xr.Read())
                {
                    // Element
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        // Records the element name for the node that is built at its end tag; for
                        // learnlink the attribute at index 1 becomes the link ID.
                        mNodeName = xr.Name.Trim();
                        if (mNodeName == "learnlink")
                        {
                            mNodeID = xr.GetAttribute(1).ToString();
                        }
                    }
                    // Text
                    if (xr.NodeType == XmlNodeType.Text)
                    {
                        mNodeContents = xr.Value.Trim();
                    }
                    // End Element
                    if ((xr.NodeType == XmlNodeType.EndElement) && (xr.Name != "helpset"))
                    {
                        TreeNode childNode = new TreeNode();
                        childNode.Text = mNodeName;
                        childNode.Tag = mNodeID;
                        childNode.ImageIndex = 1;
                        if (mNodeName == "learnlink")
                        {
                            // Link text is cut to mMaxLinkLen characters, so an 80-character text
                            // shows its first 50 after "learnlink:".
                            if (mNodeContents.Length > mMaxLinkLen)
                            {
                                maxMLinkLen = mMaxLinkLen;
                            }
                            else
                            {
                                maxMLinkLen = mNodeContents.Length;
                            }
                            childNode.Text = childNode.Text + ":" + mNodeContents.Substring(0, maxMLinkLen);
                            linkFolder.Nodes.Add(childNode);
                        }
                        else
                        {
                            uberNode.Nodes.Add(childNode);
                        }
                    }
                }

                // Add the mandatory complementary node
                uberNode.Nodes.Add(linkFolder);	// Learn Links
                // The result is a deep copy of the tree that was just built.
                tmpNode = (TreeNode)uberNode.Clone();
                return tmpNode;
            }
            else
            {
                return new TreeNode(actionitem);
            }
        }
        /// <summary>
        /// Returns the trimmed description of the matching helpset, which must sit directly under a
        /// metalist root. It returns "not available" when there is none and "file unavailable" when
        /// the file cannot be opened.
        /// </summary>
        internal string GetTip(string actionitem)
        {
            if (InitFile())
            {
                string relavantTip = "not available";
                try
                {
                    if (mXmlDoc.SelectSingleNode("/metalist/helpset[@key=" + XPathLiteral(actionitem) + "]/description") != null)
                    {
                        relavantTip = mXmlDoc.SelectSingleNode("/metalist/helpset[@key=" +
                                XPathLiteral(actionitem) + "]/description").InnerText.Trim();
                    }
                }
                catch (System.Xml.XPath.XPathException)
                {
                    // do nothing and return default values
                }
                finally
                {
                    this.CloseFile();
                }

                return relavantTip;
            }
            else
            {
                return "file unavailable";
            }
        }

        /// <summary>
        /// Finds the learnlink with a matching linkid in the helpset and returns the value of its
        /// first attribute. The parameter hides the field of the same name. When no link is found,
        /// the default string is returned.
        /// </summary>
        internal string GetLink(string actionitem, string mNodeID)
        {
            if (InitFile())
            {
                string relavantLink = "http://www.helpsite.example";
                try
                {
                    XmlNode linkNode = mXmlDoc.SelectSingleNode("/metalist/helpset[@key=" +
                                    XPathLiteral(actionitem) + "]/learnlink[@linkid=" + XPathLiteral(mNodeID) + "]");
                    if (linkNode != null && linkNode.Attributes.Count > 0)
                    {
                        relavantLink = linkNode.Attributes.Item(0).Value;
                    }
                }
                catch (System.Xml.XPath.XPathException)
                {
                    // do nothing and return default values
                }
                finally
                {
                    this.CloseFile();
                }
                return relavantLink;
            }
            else
            {
                return "file unavailable";
            }
        }

        /// <summary>
        /// The node name is appended to the path unquoted, so a name that is not valid XPath raises
        /// XPathException and yields "not available".
        /// </summary>
        internal string GetTextTip(string actionitem, string mNodeName)
        {
            if (InitFile())
            {
                string textTip = "not available";
                try
                {
                    if (mXmlDoc.SelectSingleNode("/metalist/helpset[@key=" + XPathLiteral(actionitem) + "]/" + mNodeName) != null)
                    {
                        textTip = mXmlDoc.SelectSingleNode("/metalist/helpset[@key=" +
                                    XPathLiteral(actionitem) + "]/" + mNodeName).InnerText;
                    }
                    // "learnlinks" is the folder label that TipsAsTreeNode creates, so it always
                    // gets a fixed explanatory sentence instead of file text.
                    if (mNodeName == "learnlinks")
                    {
                        textTip = "The links below this item will guide you to useful resources regarding this action";
                    }
                    return textTip;
                }
                catch (System.Xml.XPath.XPathException)
                {
                    // do nothing and return default values
                    return textTip;
                }
                finally
                {
                    this.CloseFile();
                }
            }
            else
            {
                return "file unavailable";
            }
        }
    }
}
