/*
 * Holds document preferences: the default template path and a most-recent list of template paths
 * capped by MaxCount. The list is persisted through Core.DefaultsManager under "Template List" as
 * one string of bracketed paths. That string is read back by InitTemplateList or the
 * DefaultTemplate setter, and it is written when a live instance changes the default template.
 * Setting the default on a live instance, setting MaxCount, and calling InitTemplateList each
 * raise TemplateListChanged with the list itself as sender.
 */
#region Using directives
using System;
using LANDEFEN.CoreApi;
using System.Collections.Generic;

#endregion

public class DocumentPreferences : GlobalPreferences
{
    public event System.EventHandler TemplateListChanged;

    #region Constructors
    public DocumentPreferences(bool live)
        : base(live)
    {
        ID = "Preferences.Document";
        CategoryID = "Category.Preferences.Document";
        Description = LANDEFEN.UI.UILib.StringTable.GetString("DocumentPrefDesc");
        Public = false;

        // MaxCount is set before DefaultTemplate so that any Clamp run by the DefaultTemplate
        // setter uses 10. With the initial 0, Clamp would call RemoveRange(0, Count) and empty the
        // list.
        MaxCount = 10;
        DefaultTemplate = LANDEFEN.CoreApi.SceneGraph.Document.GetDefaultTemplateFile();
    }
    #endregion

    #region properties
    [LANDEFEN.CoreApi.FilenameProperty(UIName = "Resource.UI.UILib.DefaultTemplate", StoreInDefaults = true)]
    public string DefaultTemplate
    {
        get
        {
            // A path whose template file does not exist is replaced by the document's default
            // template file, and the replacement is cached in the field.
            if (!LANDEFEN.CoreApi.SceneGraph.Document.IsTemplateFileExist(mDefaultTemplate))
            {
                mDefaultTemplate = LANDEFEN.CoreApi.SceneGraph.Document.DefaultTemplateFile;
            }
            return mDefaultTemplate;
        }
        set
        {
            // Setting the same path again does nothing: there is no invalidation, no list rebuild
            // and no event.
            if (mDefaultTemplate == value)
            {
                return;
            }
            mDefaultTemplate = value;

            Invalidate("DefaultTemplate");

            if (Live)
            {
                LANDEFEN.CoreApi.SceneGraph.Document.DefaultTemplateFile = mDefaultTemplate;

                //update template list and raise the event TemplateListChanged
                mTemplateList.Clear();
                // The list is rebuilt from the stored string before reordering, so it reflects
                // what was last saved rather than what this instance holds.
                string str = (string)LANDEFEN.CoreApi.Core.DefaultsManager.GetDefault("Template List", this.GetType());
                if (str == null)
                {
                    mTemplateList.Add(DefaultTemplate);
                }
                else
                {
                    GetTemplatesFromString(str);
                }

                // The new default moves to the front. Example: with MaxCount 3 and the list [a, b,
                // c], setting d gives [d, a, b, c], and Clamp then trims it to [d, a, b]. Setting
                // b instead gives [b, a, c], which needs no trim.
                if (!ContainsItem(mTemplateList, mDefaultTemplate))
                {
                    mTemplateList.Insert(0, mDefaultTemplate);
                    Clamp();
                }
                else
                {
                    int index = FindIndex(mTemplateList, mDefaultTemplate);
                    mTemplateList.RemoveAt(index);
                    mTemplateList.Insert(0, mDefaultTemplate);
                }

                SaveTemplateList(mTemplateList);

                if (this.TemplateListChanged != null)
                {
                    this.TemplateListChanged(mTemplateList, EventArgs.Empty);
                }
            }
        }
    }

    private bool ContainsItem(List<string> items, string item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == item)
            {
                return true;
            }
        }
        return false;
    }

    private int FindIndex(List<string> items, string item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == item)
            {
                return i;
            }
        }
        return -1;
    }

    [LANDEFEN.CoreApi.IntProperty(StoreInDefaults = true)]
    public int MaxCount
    {
        get { return mMaxCount; }
        // The list is trimmed and the event is raised, but the trimmed list is not saved here. It
        // is stored only when a live default-template change calls SaveTemplateList.
        set
        {
            mMaxCount = value;
            Clamp();
            if (this.TemplateListChanged != null)
            {
                this.TemplateListChanged(mTemplateList, EventArgs.Empty);
            }
        }
    }
    #endregion

    #region Attributes
    private string mDefaultTemplate;
    private List<string> mTemplateList = new List<string>();
    private int mMaxCount;
    #endregion

    #region Methods
    private void SaveTemplateList(List<string> templateList)
    {
        SaveString(ConvertListToString(templateList));
    }

    private string ConvertListToString(List<string> templateList)
    {
        string str = string.Empty;
        foreach (string template in templateList)
        {
            // Example: [a.tpl, b.tpl] becomes "<a.tpl><b.tpl>"; an empty list gives an empty
            // string.
            str += "<" + template + ">";
        }

        return str;
    }

    private void SaveString(string s)
    {
        LANDEFEN.CoreApi.Core.DefaultsManager.SetDefault("Template List", GetType(), s);
    }

    void Clamp()
    {
        if (mMaxCount < mTemplateList.Count)
        {
            mTemplateList.RemoveRange(mMaxCount, mTemplateList.Count - mMaxCount);
        }
    }

    public void InitTemplateList()
    {
        string str = (string)LANDEFEN.CoreApi.Core.DefaultsManager.GetDefault("Template List", this.GetType());

        // With nothing stored, the list is seeded with DefaultTemplate, whose getter may
        // substitute the document default. This branch does not clear the list first.
        if (str == null)
        {
            mTemplateList.Add(DefaultTemplate);
        }
        else
        {
            GetTemplatesFromString(str);
        }

        if (this.TemplateListChanged != null)
        {
            this.TemplateListChanged(mTemplateList, EventArgs.Empty);
        }
    }

    private void GetTemplatesFromString(string s)
    {
        mTemplateList.Clear();
        string tempTemplate = string.Empty;

        // Scans one character at a time. A '<' starts a new path, a '>' commits the collected path
        // if it is not already listed and its template file exists, and any other character is
        // appended. Example: "<a><a><gone>" yields [a] when gone has no file.
        while (s.Length != 0)
        {
            if (s[0].ToString() == "<")
            {
                tempTemplate = string.Empty;
            }
            else if (s[0].ToString() == ">")
            {
                if (!ContainsItem(mTemplateList, tempTemplate) &&
                     LANDEFEN.CoreApi.SceneGraph.Document.IsTemplateFileExist(tempTemplate))
                {
                    mTemplateList.Add(tempTemplate);
                }
            }
            else
            {
                tempTemplate = tempTemplate + s[0].ToString();
            }
            s = s.Remove(0, 1);
        }
    }
    #endregion
}
