/*
 * Vertical scroll bar that joins the auto-layout scheme by forwarding every IAutoLayoutControl
 * member to one AutoLayoutControl helper built in the constructor. The bar keeps no layout state
 * of its own. Visibility, the location and size hints with their X/Y and width/height parts, the
 * flags and the four margins are all read from and written to that helper. A layout container
 * therefore sees the same values whether it asks the bar or the helper.
 */
using System.Drawing;
using LANDEFEN.UI.CustomControls;

public class AutoLayoutVScrollBar : System.Windows.Forms.VScrollBar, IAutoLayoutControl
{
    /// <summary>
    /// Single helper that owns all layout state for this bar. It is assigned once in the
    /// constructor and never replaced, so every accessor below reads and writes through the same
    /// instance.
    /// </summary>
    AutoLayoutControl mAutoLayoutControl;

    public AutoLayoutVScrollBar()
    {
        // Passes this bar as the owner, starts with no flags set and passes true as the third
        // argument. No accessor checks this field for null, so it must be created here before any
        // property is used.
        this.mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);
    }

    public bool ShowControl
    {
        get
        {
            return this.mAutoLayoutControl.ShowControl;
        }
        set
        {
            this.mAutoLayoutControl.ShowControl = value;
        }
    }

    /// <summary>
    /// LocationHint and the LocationHintX and LocationHintY properties below all go to the helper.
    /// How the whole point and its parts stay in step is decided there, not in this class.
    /// </summary>
    public Point LocationHint
    {
        get
        {
            return this.mAutoLayoutControl.LocationHint;
        }
        set
        {
            this.mAutoLayoutControl.LocationHint = value;
        }
    }

    public int LocationHintX
    {
        get
        {
            return this.mAutoLayoutControl.LocationHintX;
        }
        set
        {
            this.mAutoLayoutControl.LocationHintX = value;
        }
    }

    public int LocationHintY
    {
        get
        {
            return  this.mAutoLayoutControl.LocationHintY;
        }
        set
        {
            this.mAutoLayoutControl.LocationHintY = value;
        }
    }

    /// <summary>
    /// SizeHint and the SizeHintWidth and SizeHintHeight properties below follow the same pattern
    /// as the location hint, each passing straight through to the helper.
    /// </summary>
    public Size SizeHint
    {
        get
        {
            return this.mAutoLayoutControl.SizeHint;
        }
        set
        {
           this.mAutoLayoutControl.SizeHint = value;
        }
    }

    public int SizeHintWidth
    {
        get
        {
            return this.mAutoLayoutControl.SizeHintWidth;
        }
        set
        {
           this.mAutoLayoutControl.SizeHintWidth = value;
        }
    }

    public int SizeHintHeight
    {
        get
        {
            return this.mAutoLayoutControl.SizeHintHeight;
        }
        set
        {
           this.mAutoLayoutControl.SizeHintHeight = value;
        }
    }

    /// <summary>
    /// The three flag methods forward the value unchanged. SetFlag and ClearFlag change the
    /// helper's flag set, and TestFlag reads it back.
    /// </summary>
    public void SetFlag(AutoLayoutControlFlags flag)
    {
        this.mAutoLayoutControl.SetFlag(flag);
    }

    public void ClearFlag(AutoLayoutControlFlags flag)
    {
        this.mAutoLayoutControl.ClearFlag(flag);
    }

    public bool TestFlag(AutoLayoutControlFlags flag)
    {
        return this.mAutoLayoutControl.TestFlag(flag);
    }

    /// <summary>
    /// when location is translated according locationHint, add this margin to locationHint
    /// </summary>
    public int MarginLeft
    {
        get
        {
            return this.mAutoLayoutControl.MarginLeft;
        }
        set
        {
            this.mAutoLayoutControl.MarginLeft = value;
        }
    }

    /// <summary>
    /// when location is translated according locationHint, add this margin to locationHint
    /// </summary>
    public int MarginRight
    {
        get
        {
            return this.mAutoLayoutControl.MarginRight;
        }
        set
        {
            this.mAutoLayoutControl.MarginRight = value;
        }
    }

    /// <summary>
    /// when location is translated according locationHint, add this margin to locationHint
    /// </summary>
    public int MarginTop
    {
        get
        {
            return this.mAutoLayoutControl.MarginTop;
        }
        set
        {
            this.mAutoLayoutControl.MarginTop = value;
        }
    }

    /// <summary>
    /// when location is translated according locationHint, add this margin to locationHint
    /// </summary>
    public int MarginBottom
    {
        get
        {
            return this.mAutoLayoutControl.MarginBottom;
        }
        set
        {
            this.mAutoLayoutControl.MarginBottom = value;
        }
    }
}
