/*
 * Tracks a set of text entities, taken either from the active selection set or from a fixed list,
 * reports their combined text properties to listeners, and applies formatting commands to them.
 * SetEntities builds two parallel lists, entities and their text channels, hooks channel change
 * and editing events, and puts dependency notifiers on the first entity so that removal or release
 * clears the set. Channel events are routed through a deferred event, which later raises
 * TextPropertiesChangedEvent with freshly computed properties. ExecuteCommand opens an undo group,
 * applies the command to every entity with listeners detached, then updates static "current"
 * values that serve as defaults when nothing is selected, and raises the event once. Those static
 * values are shared by all instances and are swapped back and forth by undo records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;
using Char = LANDEFEN.GeomTypes.Text.Char;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
    /// <summary>
    /// Dispose must be called to remove the handlers and notifiers attached to core events,
    /// channels and containers. Without it, those event sources keep calling into this instance.
    /// </summary>
    public class TextPropertiesHandler : IDisposable
    {
        /// <summary>
        /// Undo label for the group that each bulk setter and each stack conversion opens inside
        /// the group begun by ExecuteCommand.
        /// </summary>
        private const string kTypeStyle = "Type Style";

        /// <summary>
        /// Backing delegate for TextPropertiesChangedEvent. ExecuteCommand sets it to null for a
        /// while so that changes made to each entity do not each notify listeners.
        /// </summary>
        private TextPropertiesChangedEventHandler textPropertiesChangedEvent;

        /// <summary>
        /// Text entities whose geometry is an ATextObject. The entity at index 0 is the one the
        /// notifiers watch, and it is the only one read while editing.
        /// </summary>
        private List<TextEntity> mEntityList;

        /// <summary>
        /// Parallel to mEntityList: mChannelList[i] is the text channel of mEntityList[i].
        /// GetTextProperties and the setters rely on this pairing.
        /// </summary>
        private List<TextChannel> mChannelList;
        
        /// <summary>
        /// Watches the geometry container of mEntityList[0]. An added item rebuilds the channel
        /// list, and a release clears everything.
        /// </summary>
        private DependencyNotifier mGeometryNotifier;
        
        /// <summary>
        /// Watches the container of mEntityList[0], so that removing that entity from its container
        /// clears the handler.
        /// </summary>
        private DependencyNotifier mEntityContainerNotifier;

        /// <summary>
        /// Subscribing to UIContextManager is put off until the core startup event fires. Only the
        /// startup and shutdown hooks are attached here.
        /// </summary>
        public static void ClassInit(Type thisType)
        {
            Core.StartupEvent += CoreStartupEventHandler;
            Core.ShutdownEvent += CoreShutdownEventHandler;
        }

        private static void CoreStartupEventHandler(object source, EventArgs args)
        {
            Core.UIContextManager.UIContextChangedEvent += StaticUIContextChangedEventHandler;
        }

        /// <summary>
        /// Unsubscribes only when the core was started, because the matching subscription is made
        /// only in the startup handler.
        /// </summary>
        private static void CoreShutdownEventHandler(object source, EventArgs args)
        {
            if (Core.CoreWasStarted)
            {
                Core.UIContextManager.UIContextChangedEvent -= StaticUIContextChangedEventHandler;
            }
        }

        /// <summary>
        /// Only a deleted UI context matters here. The shared current values go back to defaults,
        /// so the next context does not inherit formatting chosen in the deleted one.
        /// </summary>
        private static void StaticUIContextChangedEventHandler(object source, UIContextChangedEventArgs e)
        {
            if (e.Reason != UIContextChangedReason.Delete)
            {
                return;
            }
            RestoreDefaultValues();
        }

        /// <summary>
        /// Default current values, also applied by the static constructor: size 12, width factor
        /// 1.0, line weight 0.71, and the library defaults for color, leading, tracking and
        /// justification.
        /// </summary>
        private static void RestoreDefaultValues()
        {
            msCurrentFont = new V12Font();
            msCurrentFontSize = 12.0f;
            msCurrentColor = TextColor.DefaultColor;
            msCurrentLeading = Paragraph.DefaultLeading;
            msCurrentTracking = Char.DefaultTracking;
            msCurrentFontWidth = 1.0f;
            msCurrentJustifyType = JustificationType.DefaultJustification;
            msCurrentLineWeight = 0.71f;
        }

        /// <summary>
        /// Synchronized accessors on an instance member lock on this, which is the same lock that
        /// ExecuteCommand and UpdateChannelList take with Monitor.Enter(this). A subscription
        /// therefore cannot land while ExecuteCommand has the delegate set to null, where it would
        /// be overwritten when the saved delegate is put back.
        /// </summary>
        public event TextPropertiesChangedEventHandler TextPropertiesChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                textPropertiesChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                textPropertiesChangedEvent -= value;
            }
        }

        /// <summary>
        /// Ensures the static current values are set before any instance exists or any static
        /// property is read.
        /// </summary>
        static TextPropertiesHandler()
        {
            RestoreDefaultValues();
        }

        public TextPropertiesHandler()
            : this(null)
        {
        }

        /// <summary>
        /// A null list means the handler follows the active selection set, so it subscribes to
        /// context and selection changes and loads the current selection. Otherwise it loads the
        /// given list once and does not follow later changes. The deferred event is created after
        /// SetEntities; the OnTextPropertiesChangedEvent call inside SetEntities does not use it.
        /// </summary>
        public TextPropertiesHandler(IList<TextEntity> list)
        {
            mUseSelectionSet = (list == null);
            mChannelList = new List<TextChannel>();
            mEntityList = new List<TextEntity>();
            if (mUseSelectionSet)
            {
                Core.UIContextManager.UIContextChangedEvent += UIContextChangedEventHandler;
                Core.ActiveUIContext.SelectionSet.SelectionChangedEvent += SelectionSetSelectionChangedEvent;
                SetEntities(Core.ActiveUIContext.SelectionSet);
            }
            else
            {
                SetEntities(list);
            }

            mDeferredEvent = new DeferredEvent();
            mDeferredEvent.Add(new EventHandler(DeferredEventHandler));
        }

        /// <summary>
        /// Runs when the deferred event fires, and recomputes the properties for listeners at that
        /// time.
        /// </summary>
        private void DeferredEventHandler(object sender, EventArgs e)
        {
            OnTextPropertiesChangedEvent();
        }

        /// <summary>
        /// While a single entity is being edited, the formatting at the caret is first copied into
        /// the shared current values, so that they follow the caret. The notification itself is
        /// then left to the deferred event.
        /// </summary>
        private void EditingEventHandler(object sender, EventArgs e)
        {
            if (IsEditing)
            {
                UpdateCurrentValues();
            }

            mDeferredEvent.Invoke(sender, e);
        }

        private void ChannelChangeEventHandler(object source, EventArgs ea)
        {
            mDeferredEvent.Invoke(source, ea);
        }
        
        /// <summary>
        /// Properties are computed only when someone is subscribed, because GetTextProperties can
        /// walk every character of every channel.
        /// </summary>
        private void OnTextPropertiesChangedEvent()
        {
            if (textPropertiesChangedEvent != null)
            {
                TextProperties tp = GetTextProperties();
                textPropertiesChangedEvent(ref tp);
            }
        }
        
        /// <summary>
        /// An add-item message on the geometry container can change which entities still have text
        /// geometry, so the channel list is rebuilt. A release message drops all entities and the
        /// shared edit text, and listeners then see the empty-selection values.
        /// </summary>
        private NotificationResult GeometryNotiferCallback(ref NotificationPackage np)
        {
            if (np is ENNotifyPackage && np.Message == ENNotifyPackage.AddItemMessage)
            {
                UpdateChannelList();
                ChannelChangeEventHandler(null, null);
            }
            else if (np.Message == NotificationPackage.ReleaseMessage)
            {
                Clear();
                mEditText = null;
                ChannelChangeEventHandler(null, null);
            }
            return NotificationResult.NotifyOk;
        }
        
        /// <summary>
        /// Reacts only when the removed node is mEntityList[0], the entity the notifiers were
        /// created for. Removing any other entity does nothing here.
        /// </summary>
        private NotificationResult EntityContainerNotiferCallback(ref NotificationPackage np)
        {
            if (np is ContainerNotification)
            {
                ContainerNotification cnp = np as ContainerNotification;
                if (cnp.Type == ContainerNotification.ChangeType.NodeRemoved &&
                    mEntityList.Count > 0 && cnp.Node == mEntityList[0])
                {
                    Clear();
                    mEditText = null;
                    ChannelChangeEventHandler(null, null);
                }
            }
            return NotificationResult.NotifyOk;
        }

        /// <summary>
        /// On a selection-set change or a new context, the selection subscription moves from the
        /// previous context's set to the active context's set, and the entity list is cleared. The
        /// list is filled again only when the next ADD selection message arrives.
        /// </summary>
        private void UIContextChangedEventHandler(object source, UIContextChangedEventArgs args)
        {
            if (args.Reason == UIContextChangedReason.SelectionSet || args.Reason == UIContextChangedReason.New)
            {
                if (args.PreviousUIContext != null)
                {
                    args.PreviousUIContext.SelectionSet.SelectionChangedEvent -= SelectionSetSelectionChangedEvent;
                }
                if (args.NewUIContext != null)
                {
                    Core.ActiveUIContext.SelectionSet.SelectionChangedEvent += SelectionSetSelectionChangedEvent;
                }
                Clear();
            }
        }

        /// <summary>
        /// Only additions rebuild the list from the active selection set. Other selection messages
        /// leave the current entities as they are.
        /// </summary>
        private void SelectionSetSelectionChangedEvent(AEntityNode entity, SceneSelectionChangedEventArgs msg)
        {
            if (msg.Message != SceneSelectionChangedMessage.ADD)
            {
                return;
            }
            SetEntities(Core.ActiveUIContext.SelectionSet);
            
        }

        /// <summary>
        /// Runs under the same lock as ExecuteCommand. Handlers are removed from the old channel
        /// list before that list is rebuilt, so they come off exactly the channels they were added
        /// to. If no entity keeps a text channel, the handler is cleared along with the shared edit
        /// text; otherwise the handlers are wired to the new channels. The notifiers stay on
        /// whichever entity was first.
        /// </summary>
        private void UpdateChannelList()
        {
            Monitor.Enter(this);
            try
            {
                UnWireEvents();

                // Walking backwards keeps removal from skipping items. For example, removing index
                // 2 of 4 shifts only index 3, which has already been checked.
                for (int i = mEntityList.Count - 1; i >= 0; i--)
                {
                    TextEntity ent = mEntityList[i];
                    ATextObject te = ent.GetGeometry() as ATextObject;
                    if (te == null || te.TextChannel == null)
                    {
                        mEntityList.Remove(ent);
                    }
                }

                mChannelList.Clear();
                foreach (TextEntity ent in mEntityList)
                {
                    ATextObject te = ent.GetGeometry() as ATextObject;
                    mChannelList.Add(te.TextChannel);
                }

                // Clear also disposes the notifiers, which would otherwise keep watching an entity
                // that is no longer in the list.
                if (mEntityList.Count == 0)
                {
                    Clear();
                    mEditText = null;
                }
                else
                {
                    WireEvents();
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Each channel gets both handlers. Every call must be paired with UnWireEvents over the
        /// same list contents, because wiring twice would deliver duplicate notifications.
        /// </summary>
        private void WireEvents()
        {
            foreach (TextChannel textChannel in mChannelList)
            {
                textChannel.ChannelChangeEvent += ChannelChangeEventHandler;
                textChannel.EditingEvent += EditingEventHandler;
            }
        }
        
        private void UnWireEvents()
        {
            foreach (TextChannel textChannel in mChannelList)
            {
                textChannel.ChannelChangeEvent -= ChannelChangeEventHandler;
                textChannel.EditingEvent -= EditingEventHandler;
            }
        }

        /// <summary>
        /// Order matters. The undo group opens first. Entities are changed only when there are some
        /// and the command is not Charmap; this runs under the lock, with listeners detached for
        /// every command except Stack, and they are reattached in finally even if a setter throws.
        /// SetCurrentValues always runs, so with nothing selected a command only changes the
        /// defaults for new text. The group is accepted under a label chosen by editing state, and
        /// listeners are notified once at the end.
        /// </summary>
        public void ExecuteCommand(Command command, object data)
        {
            Core.UndoManager.Begin();

            if (!IsSettingCurrentValues && command != Command.Charmap)
            {
                Monitor.Enter(this);
                TextPropertiesChangedEventHandler savedEvent = textPropertiesChangedEvent;
                try
                {
                    if (command != Command.Stack)
                    {
                        textPropertiesChangedEvent = null;
                    }
                    InnerExcuteCommand(command, data);
                }
                finally
                {
                    textPropertiesChangedEvent = savedEvent;
                    Monitor.Exit(this);
                }
            }
            SetCurrentValues(command, data);
            if (IsEditing)
            {
                Core.UndoManager.Accept("Text Editing Change");
            }
            else
            {
                Core.UndoManager.Accept("TextPaletteCommand");
            }
            
            OnTextPropertiesChangedEvent();
        }

        public bool AnyTextEntitySelected
        {
            get
            {
                return Core.ActiveUIContext.SelectionSet.Count > 0 &&
                       mEntityList.Count > 0 &&
                       mEntityList[0].Editing == false;
            }
        }

        /// <summary>
        /// Each element of the enumerable is cast to AEntityNode by the foreach, so it must hold
        /// only entity nodes. Old handlers and notifiers are removed first; then only TextEntity
        /// items with ATextObject geometry are kept. The channels are rebuilt in the same order,
        /// handlers and notifiers are attached, and listeners are told about the new set.
        /// </summary>
        public void SetEntities(System.Collections.IEnumerable list)
        {
            // mChannelList still holds the previous channels at this point, so the handlers are
            // removed from the right ones before the list is rebuilt below.
            if (mEntityList.Count != 0)
            {
                UnWireEvents();
            }

            if (mGeometryNotifier != null)
            {
                mGeometryNotifier.Dispose();
                mGeometryNotifier = null;
            }
            
            if (mEntityContainerNotifier != null)
            {
                mEntityContainerNotifier.Dispose();
                mEntityContainerNotifier = null;
            }

            mEntityList.Clear();
            foreach (AEntityNode ent in list)
            {
                if (ent is TextEntity)
                {
                    TextEntity textEnt = ent as TextEntity;
                    if (textEnt.GetGeometry() is ATextObject)
                    {
                        mEntityList.Add(textEnt);
                    }
                }
            }

            // The shared edit text stays in the set even when it is not selected, and it goes
            // first so that the code reading index 0 and the notifiers use it.
            if (mEditText != null && !mEntityList.Contains(mEditText))
            {
                mEntityList.Insert(0, mEditText);
            }

            mChannelList.Clear();
            // With no entities there are no notifiers, and IsSettingCurrentValues becomes true.
            if (mEntityList.Count > 0)
            {
                foreach (TextEntity ent in mEntityList)
                {
                    ATextObject te = ent.GetGeometry() as ATextObject;
                    mChannelList.Add(te.TextChannel);
                }
                
                WireEvents();
                // Only the first entity's geometry container and entity container are watched.
                mGeometryNotifier = DependencyNotifier.MakeNotifier(mEntityList[0].GeometryContainer,
                                                                    GeometryNotiferCallback);
                mEntityContainerNotifier = DependencyNotifier.MakeNotifier(mEntityList[0].Container,
                                                                    EntityContainerNotiferCallback);
            }
            
            OnTextPropertiesChangedEvent();
        }

        /// <summary>
        /// There are three modes. With no entities, the shared current values are returned, and
        /// HasTrueTypeFont is the inverse of HasSHXFont. While editing, the caret's paragraph and
        /// edit font are used when the selection is empty; otherwise the selected range is scanned
        /// and stacking is evaluated. When not editing, every channel is scanned into the same tp,
        /// so the scalar fields end up holding the values of the last character scanned, while the
        /// font-kind flags accumulate over all of them.
        /// </summary>
        public TextProperties GetTextProperties()
        {
            TextProperties tp = new TextProperties();
            tp.CanStack = false;
            tp.IsStacked = false;
            tp.SizePostfix = StringTable.PtText;
            if (IsSettingCurrentValues)
            {
                tp.JustifyType = msCurrentJustifyType;
                tp.Leading = msCurrentLeading;
                tp.Tracking = msCurrentTracking;
                tp.FontStyle = msCurrentFont.WinStyle;
                tp.TextColor = CurrentColor;
                tp.WidthFactor = msCurrentFontWidth;
                tp.FontSize = msCurrentFontSize;
                tp.FontFamily = msCurrentFont.Name;
                tp.HasSHXFont = msCurrentFont.IsShxFont;
                tp.HasTrueTypeFont = !msCurrentFont.IsShxFont;
                tp.LineWeight = msCurrentLineWeight;
                return tp;
            }
            else
            {
                if (IsEditing)
                {
                    if (mChannelList[0].SelectStart == mChannelList[0].SelectEnd)
                    {
                        Paragraph paragraph = mChannelList[0][mChannelList[0].EditPosition.ParagraphIndex];
                        tp.JustifyType = paragraph.Justification;
                        tp.Leading = paragraph.Leading;
                        tp.Tracking = mChannelList[0].EditTracking;
                        tp.FontStyle = mChannelList[0].EditFont.WinStyle;
                        tp.TextColor = mChannelList[0].EditColor;
                        // Effective width is the font's relative width times the entity's factor.
                        // For example, 0.8 × 1.5 gives 1.2.
                        tp.WidthFactor = mChannelList[0].EditFont.RelativeWidth * mEntityList[0].CurrentWidthFactor;
                        tp.FontSize = mChannelList[0].EditFont.SizeInPoints(mEntityList[0]);
                        tp.FontFamily = mChannelList[0].EditFont.Name;
                        tp.HasSHXFont = mChannelList[0].EditFont.IsShxFont;
                        tp.LineWeight = mEntityList[0].LineWeightInPoints;
                    }
                    else
                    {
                        TextPosition start = mChannelList[0].SelectStart;
                        TextPosition end = mChannelList[0].SelectEnd;
                        GetTextProperties(mEntityList[0], start, end, ref tp);
                        IList<Char> chars = GetSelectedChars(mChannelList[0]);
                        // Text counts as stacked only when the selection is exactly one character
                        // whose StackType is not Normal. CanStack is also true in that case, so
                        // the command can unstack it.
                        tp.IsStacked = chars.Count == 1 && chars[0].StackType != StackType.Normal;
                        tp.CanStack = Char.CanConvert2Stacked(chars) || tp.IsStacked;
                    }
                    // A second scan over the whole text, from position zero to the end of the last
                    // paragraph, so that HasTrueTypeFont reflects every character and not just the
                    // caret or the selection. Only that one flag is taken from tp2.
                    TextProperties tp2 = new TextProperties();
                    TextPosition end2 = new TextPosition(mChannelList[0].Count - 1,
                                                        mChannelList[0][mChannelList[0].Count - 1].Count);
                    GetTextProperties(mEntityList[0], TextPosition.Zero, end2, ref tp2);
                    tp.HasTrueTypeFont = tp2.HasTrueTypeFont;
                }
                else
                {
                    for (int i = 0; i < mChannelList.Count; i++)
                    {
                        // Channels with no paragraphs are skipped, since they have no last
                        // paragraph to build an end position from.
                        if (mChannelList[i].Count - 1 >= 0)
                        {
                            TextPosition end2 = new TextPosition(mChannelList[i].Count - 1,
                                                                mChannelList[i][mChannelList[i].Count - 1].Count);
                            GetTextProperties(mEntityList[i], TextPosition.Zero, end2, ref tp);
                        }
                    }
                }
                return tp;
            }
        }

        public bool IsEditing
        {
            get
            {
                // True only when the set holds exactly one entity and that entity is in editing
                // mode. A multi-entity set is never treated as editing.
                return mEntityList != null && mEntityList.Count == 1 && mEntityList[0].Editing;
            }
        }

        /// <summary>
        /// The current-value accessors are static and so are shared by every handler instance.
        /// EditText is a single slot for all handlers, and SetEntities puts it at the front of the
        /// entity list.
        /// </summary>
        public static V12Font CurrentFont { get { return msCurrentFont; } }
        public static TextColor CurrentColor { get { return msCurrentColor; } }
        public static TextEntity EditText { get { return mEditText; } set { mEditText = value; } }

        public static float CurrentTracking { get { return msCurrentTracking; } }
        public static float CurrentLeading { get { return msCurrentLeading; } }
        public static float CurrentFontSize { get { return msCurrentFontSize; } }
        public static float CurrentFontWidth { get { return msCurrentFontWidth; } }
        public static JustificationType CurrentJustifyType { get { return msCurrentJustifyType; } }
        public static float CurrentLineWeight { get { return msCurrentLineWeight; } }
        
        /// <summary>
        /// No entities means commands can only change the shared defaults, and GetTextProperties
        /// reports those defaults.
        /// </summary>
        private bool IsSettingCurrentValues
        {
            get
            {
                return mEntityList.Count == 0;
            }
        }
        
        /// <summary>
        /// Maps each command to a bulk setter. The numeric commands unbox data as float, so a boxed
        /// double or int throws InvalidCastException. Charmap, Outline and any command without a
        /// case do nothing here; Charmap and Outline are handled in SetCurrentValues.
        /// </summary>
        private void InnerExcuteCommand(Command command, object data)
        {
            switch (command)
            {
            case Command.AddBold:
                SetFontStyle(V12FontStyle.Bold, true);
                break;
            case Command.AddItalic:
                SetFontStyle(V12FontStyle.Italic, true);
                break;
            case Command.AddUnderline:
                SetFontStyle(V12FontStyle.Underline, true);
                break;
            case Command.RemoveBold:
                SetFontStyle(V12FontStyle.Bold, false);
                break;
            case Command.RemoveItalic:
                SetFontStyle(V12FontStyle.Italic, false);
                break;
            case Command.RemoveUnderline:
                SetFontStyle(V12FontStyle.Underline, false);
                break;
            case Command.JustifyCenter:
                SetJustification(JustificationType.Center);
                break;
            case Command.JustifyLeft:
                SetJustification(JustificationType.Left);
                break;
            case Command.JustifyRight:
                SetJustification(JustificationType.Right);
                break;
            case Command.FontFamily:
                SetFontFamily((string)data);
                break;
            case Command.FontSize:
                SetFontSize((float)data);
                break;
            case Command.Width:
                SetFontWidthRatio((float)data);
                break;
            case Command.Leading:
                SetLeading((float)data);
                break;
            case Command.Tracking:
                SetTracking((float)data);
                break;
            case Command.LineWeight:
                SetLineWeight((float)data);
                break;
            case Command.Color:
                SetColor((TextColor)data);
                break;
            case Command.Stack:
                StackText();
                break;
            case Command.Vertical:
                SetDirection(true);
                break;
            case Command.Horizontal:
                SetDirection(false);
                break;
            }
        }

        /// <summary>
        /// Like the other bulk setters, this applies the value to every entity in list order,
        /// inside an undo group labelled kTypeStyle.
        /// </summary>
        private void SetDirection(bool veritcal)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetDirection(veritcal);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        /// <summary>
        /// Works only while editing and only with a non-empty selection. A single character, or a
        /// selection whose first character is already stacked, is converted back to normal;
        /// anything else is offered to Convert2Stacked.
        /// </summary>
        private void StackText()
        {
            if (!IsEditing)
            {
                return;
            }
            
            IList<Char> list = GetSelectedChars(mChannelList[0]);
            if (list.Count == 0)
            {
                return;
            }

            // For example, three normal characters go to Convert2Stacked, which still asks
            // Char.CanConvert2Stacked before changing anything, while one stacked character goes
            // to Convert2Normal.
            if (list.Count == 1 || list[0].StackType != StackType.Normal)
            {
                Convert2Normal();
            }
            else
            {
                Convert2Stacked();
            }
        }

        private void Convert2Normal()
        {
            IList<Char> list = GetSelectedChars(mChannelList[0]);
            // Only the first selected character is expanded. The rest of the selection is kept.
            IList<Char> list2 = Char.Convert2Normanl(list[0]);

            // Editing events stay suspended while characters are removed and inserted, and the
            // change is bracketed by BeforeChannelChange and AfterChannelChange. Every early exit
            // would need to resume the events as well.
            Core.UndoManager.Begin();
            mChannelList[0].SuspendEditingEvent();
            mChannelList[0].BeforeChannelChange();

            // The selection is narrowed to its first character, past any line ends it starts at, so
            // only that character is replaced.
            TextPosition first = mChannelList[0].SelectStart;
            // For example, a start of (0,5) in a paragraph with 5 characters becomes (1,0).
            while (first.CharIndex >= mChannelList[0][first.ParagraphIndex].CharCount)
            {
                first = new TextPosition(first.ParagraphIndex + 1, 0);
            }
            mChannelList[0].SelectStart = first;
            // SelectEnd is placed one character after the start, for example (1,0) to (1,1), so
            // the selection covers exactly one character.
            first.CharIndex++;
            mChannelList[0].SelectEnd = first;

            // Remove the first selected character
            RemoveAllSelectedChars(mChannelList[0]);

            // Add new
            foreach (Char chr in list2)
            {
                // InsertCharacter moves the caret forward after each insert, so the expanded
                // characters keep their order.
                InsertCharacter(mChannelList[0], chr);
            }

            mChannelList[0].AfterChannelChange();
            mChannelList[0].ResumeEditingEvent();
            Core.UndoManager.Accept(kTypeStyle );
        }

        /// <summary>
        /// The whole selection is replaced by a single stacked character, and the channel is set to
        /// AlignCenter. When Char.CanConvert2Stacked refuses, nothing changes and no undo group is
        /// opened.
        /// </summary>
        private void Convert2Stacked()
        {
            IList<Char> list = GetSelectedChars(mChannelList[0]);
            if (Char.CanConvert2Stacked(list))
            {
                Char chr = Char.Convert2Stacked(list);

                Core.UndoManager.Begin();
                mChannelList[0].SuspendEditingEvent();
                mChannelList[0].BeforeChannelChange();

                // Remove all Selected
                RemoveAllSelectedChars(mChannelList[0]);

                // Add as new
                InsertCharacter(mChannelList[0], chr);
                mChannelList[0].AlignCenter = true;

                mChannelList[0].AfterChannelChange();
                mChannelList[0].ResumeEditingEvent();
                Core.UndoManager.Accept(kTypeStyle);
            }
        }

        /// <summary>
        /// Acts only on a collapsed caret. A restore record is put before any value is overwritten,
        /// so undo brings back the previous defaults.
        /// </summary>
        private void UpdateCurrentValues()
        {
            TextChannel textChannel = mChannelList[0];
            if (IsEditing && textChannel.SelectStart == textChannel.SelectEnd)
            {
                if (Core.UndoManager.IsRecording)
                {
                    Core.UndoManager.Put(new TextPropertiesRestore(this));
                }

                // Must current state edit position info
                msCurrentColor = textChannel.EditColor;
                msCurrentJustifyType = mChannelList[0][textChannel.EditPosition.ParagraphIndex].Justification;
                msCurrentLeading = mChannelList[0][textChannel.EditPosition.ParagraphIndex].Leading;
                
                msCurrentTracking =
                    mChannelList[0][textChannel.EditPosition.ParagraphIndex][textChannel.EditPosition.CharIndex].Tracking;

                msCurrentLineWeight = mEntityList[0].LineWeightInPoints;

                if (textChannel.EditFont != null)
                {
                    msCurrentFont = V12Font.Copy(textChannel.EditFont);
                    // The entity scalar and the font's relative scale are folded into an absolute
                    // size, for example 10 × 1.2 = 12, and the relative scale is then reset to 1
                    // so that the size is not applied twice. Width is handled the same way.
                    msCurrentFontSize = mEntityList[0].CurrentFontScalar * msCurrentFont.RelativeScale;
                    msCurrentFont.RelativeScale = 1.0f;

                    msCurrentFontWidth = mEntityList[0].CurrentWidthFactor * msCurrentFont.RelativeWidth;
                    msCurrentFont.RelativeWidth = 1.0f;
                }
            }
        }

        /// <summary>
        /// Runs only when there are entities and the first one is not being edited. The action gets
        /// a new list holding the same entities, so later changes to mEntityList do not alter what
        /// it received.
        /// </summary>
        private void ProcessOutline()
        {
            if (mEntityList.Count == 0)
            {
                return;
            }

            if (mEntityList[0].Editing)
            {
                return;
            }

            List<TextEntity> list = new List<TextEntity>(mEntityList);

            ActionManager actManager = Core.ActionManager;
            actManager["Action.Application.Text2Outline"].Invoke(null, new object[] { list });

        }

        /// <summary>
        /// The restore record is put before the switch, so one undo swaps back every value. Style
        /// flags are combined bitwise: Bold|Italic with RemoveBold becomes Italic. Charmap and
        /// Outline act only here, whether or not entities exist.
        /// </summary>
        private void SetCurrentValues(Command command, object data)
        {
            if (Core.UndoManager.IsRecording)
            {
                Core.UndoManager.Put(new TextPropertiesRestore(this));
            }

            switch (command)
            {
            case Command.AddBold:
                msCurrentFont.Style |= V12FontStyle.Bold;
                break;
            case Command.AddItalic:
                msCurrentFont.Style |= V12FontStyle.Italic;
                break;
            case Command.AddUnderline:
                msCurrentFont.Style |= V12FontStyle.Underline;
                break;
            case Command.RemoveBold:
                msCurrentFont.Style &= ~V12FontStyle.Bold;
                break;
            case Command.RemoveItalic:
                msCurrentFont.Style &= ~V12FontStyle.Italic;
                break;
            case Command.RemoveUnderline:
                msCurrentFont.Style &= ~V12FontStyle.Underline;
                break;
            case Command.JustifyCenter:
                msCurrentJustifyType = JustificationType.Center;
                break;
            case Command.JustifyLeft:
                msCurrentJustifyType = JustificationType.Left;
                break;
            case Command.JustifyRight:
                msCurrentJustifyType = JustificationType.Right;
                break;
            case Command.FontFamily:
                msCurrentFont.Name = (string)data;
                break;
            case Command.FontSize:
                msCurrentFontSize = (float)data;
                break;
            case Command.Width:
                msCurrentFontWidth = (float)data;
                break;
            case Command.Leading:
                msCurrentLeading = (float)data;
                break;
            case Command.Tracking:
                msCurrentTracking = (float)data;
                break;
            case Command.LineWeight:
                msCurrentLineWeight = (float)data;
                break;
            case Command.Color:
                msCurrentColor = (TextColor)data;
                break;
            case Command.Charmap:
                ProcessCharmap();
                break;
            case Command.Outline:
                ProcessOutline();
                break;
            }
        }

        private void SetTracking(float tracking)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetTracking(tracking);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        private void SetLeading(float leading)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetLeading(leading);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        private void SetColor(TextColor color)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetColor(color);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        /// <summary>
        /// Only one character map process is kept, shared by all handlers. A new one starts when
        /// none has started or the last one has exited; otherwise the running one's main window is
        /// brought to the front. Process.Start throws Win32Exception when the program cannot be
        /// launched, and that case is shown as a warning.
        /// </summary>
        private static void ProcessCharmap()
        {
            if (msCharMapProcess == null || msCharMapProcess.HasExited)
            {
                try
                {
                    msCharMapProcess = Process.Start(StringTable.CharacterMapProgram);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // we couldn't load the character map program, display an error message
                    V12MessageBox.Show(
                        string.Format(StringTable.CharMapProgramMissingWarning, StringTable.CharacterMapProgram));
                }
            }
            else
            {
                Win32.SetForegroundWindow(msCharMapProcess.MainWindowHandle);
            }
        }

        private void SetFontSize(float size)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetFontSize(size);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        private void SetFontWidthRatio(float ratio)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetFontWidthRatio(ratio);
            }
            Core.UndoManager.Accept(kTypeStyle);

        }

        private void SetFontFamily(string newFam)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetFontFamily(newFam);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }
        
        private void SetLineWeight(float lineWeight)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetLineWeight(lineWeight);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        private void SetFontStyle(V12FontStyle style, bool set)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetFontStyle(style, set);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }

        private void SetJustification(JustificationType type)
        {
            Core.UndoManager.Begin();
            for (int i = 0; i < mEntityList.Count; i++)
            {
                mEntityList[i].SetJustification(type);
            }
            Core.UndoManager.Accept(kTypeStyle);
        }
        
        /// <summary>
        /// Handlers must be removed before the lists are emptied, because UnWireEvents walks
        /// mChannelList. The notifiers are disposed whether or not the lists held anything. The
        /// shared edit text is left alone, so callers reset it themselves.
        /// </summary>
        private void Clear()
        {
            if (mEntityList.Count != 0)
            {
                UnWireEvents();
                mEntityList.Clear();
                mChannelList.Clear();
            }

            if (mGeometryNotifier != null)
            {
                mGeometryNotifier.Dispose();
                mGeometryNotifier = null;
            }
            
            if (mEntityContainerNotifier != null)
            {
                mEntityContainerNotifier.Dispose();
                mEntityContainerNotifier = null;
            }
        }

        /// <summary>
        /// Inserts at the caret, gives the character the channel's edit tracking, advances the
        /// caret by one, and returns the new caret position.
        /// </summary>
        private static TextPosition InsertCharacter(TextChannel textChannel, Char chr)
        {
            int charIndex;
            int parIndex;

            charIndex = textChannel.EditPosition.CharIndex;
            parIndex = textChannel.EditPosition.ParagraphIndex;
            chr.Tracking = textChannel.EditTracking;
            textChannel[parIndex].Insert(charIndex, chr);
            TextPosition textPosition = textChannel.EditPosition;
            textPosition.CharIndex++;
            textChannel.EditPosition = textPosition;

            return textPosition;
        }

        /// <summary>
        /// Merges every paragraph after the start paragraph, up to the end paragraph, back into the
        /// start paragraph, and then deletes the merged range. For example, with (0,3)-(1,2) and 5
        /// items in paragraph 0, selEnd becomes 2 + 5 = 7 and indices 6 down to 3 are removed. The
        /// selection is then collapsed, and the caret is left at the old start.
        /// </summary>
        private static TextPosition RemoveAllSelectedChars(TextChannel textChannel)
        {
            int selStart;
            int parIndex1;
            int selEnd;
            int parIndex2;

            selStart = textChannel.SelectStart.CharIndex;
            parIndex1 = textChannel.SelectStart.ParagraphIndex;
            selEnd = textChannel.SelectEnd.CharIndex;
            parIndex2 = textChannel.SelectEnd.ParagraphIndex;

            for (int i = parIndex2; i > parIndex1; i--)
            {
                // The end offset is shifted by the length of the paragraph it is being appended
                // to, so that it stays correct in merged coordinates.
                selEnd += textChannel[i - 1].Count;
                foreach (Char chr in textChannel[i])
                {
                    textChannel[i - 1].Add(chr);
                }
                textChannel.RemoveAt(i);
            }
            for (int i = selEnd - 1; i >= selStart; i--)
            {
                textChannel[parIndex1].RemoveAt(i);
            }
            textChannel.SelectStart = TextPosition.Zero;
            textChannel.SelectEnd = TextPosition.Zero;
            textChannel.EditPosition = new TextPosition(parIndex1, selStart);

            return textChannel.EditPosition;
        }

        /// <summary>
        /// Collects characters in the range [start, end). The first paragraph starts at the
        /// selection start, the last stops before the selection end, and paragraphs in between are
        /// taken whole up to CharCount. A collapsed selection gives an empty list.
        /// </summary>
        private static IList<Char> GetSelectedChars(TextChannel textChannel)
        {
            List<Char> list = new List<Char>();
            int selStart;
            int parIndex1;
            int selEnd;
            int i;

            selStart = textChannel.SelectStart.CharIndex;
            parIndex1 = textChannel.SelectStart.ParagraphIndex;
            selEnd = textChannel.SelectEnd.CharIndex;
            int parEnd = textChannel.SelectEnd.ParagraphIndex;

            for (i = parIndex1; i <= parEnd; i++)
            {
                int startNdx = (i == parIndex1) ? selStart : 0;
                int endNdx = (i == parEnd) ? selEnd : textChannel[i].CharCount;
                for (int k = startNdx; k < endNdx; k++)
                {
                    list.Add(textChannel[i][k]);
                }
            }

            return list;
        }

        /// <summary>
        /// Writes line weight and direction, then the justification and leading of each paragraph,
        /// where the last paragraph wins. It then visits characters in [start, end), using Count -
        /// 1 as the limit for paragraphs in the middle. Every field is overwritten, so the scalar
        /// values come from the last character visited.
        /// </summary>
        private static void GetTextProperties(TextEntity ent, TextPosition start, TextPosition end,
                                                 ref TextProperties properties)
        {
            TextChannel textChannel = (ent.GetGeometry() as ATextObject).TextChannel;
            properties.LineWeight = ent.LineWeightInPoints;
            properties.IsVertical = textChannel.VerticalDirection;
            for (int i = start.ParagraphIndex; i <= end.ParagraphIndex; i++)
            {
                properties.JustifyType = textChannel[i].Justification;
                properties.Leading = textChannel[i].Leading;
                if (textChannel[i].Count == 0)
                {
                    GetV12CharProperties(textChannel[i][0], ent, ref properties);
                }
                else
                {
                    int startNdx = (i == start.ParagraphIndex) ? start.CharIndex : 0;
                    int endNdx = (i == end.ParagraphIndex) ? end.CharIndex : textChannel[i].Count - 1;
                    for (int j = startNdx; j < endNdx; j++)
                    {
                        GetV12CharProperties(textChannel[i][j], ent, ref properties);
                    }
                }
            }
        }

        /// <summary>
        /// Font size is the character's relative scale times the entity's scalar, for example 0.5 ×
        /// 24 = 12. The font-kind flags are only ever set to true, so over many characters they
        /// report whether any character used that kind of font.
        /// </summary>
        private static void GetV12CharProperties(Char chr, TextEntity ent, ref TextProperties properties)
        {
            properties.TextColor = chr.Color;
            properties.Tracking = chr.Tracking;
            properties.FontStyle = chr.Font.WinStyle;
            properties.FontFamily = chr.Font.Name;
            properties.FontSize = chr.Font.RelativeScale * ent.CurrentFontScalar;
            properties.WidthFactor = chr.Font.RelativeWidth * ent.CurrentWidthFactor;
            
            if (chr.Font.IsShxFont)
            {
                properties.HasSHXFont = true;
            }
            else
            {
                properties.HasTrueTypeFont = true;
            }
        }
        
        /// <summary>
        /// Context and selection subscriptions exist only when the handler follows the selection
        /// set. Clear then removes the channel handlers and the notifiers.
        /// </summary>
        public void Dispose()
        {
            if (mUseSelectionSet)
            {
                Core.UIContextManager.UIContextChangedEvent -= UIContextChangedEventHandler;
                Core.ActiveUIContext.SelectionSet.SelectionChangedEvent -= SelectionSetSelectionChangedEvent;
            }
            Clear();
        }

        /// <summary>
        /// Undo record for the shared current values. It takes a snapshot when created; Restore and
        /// Redo both swap the snapshot with the live values, so each call toggles between the two
        /// states and then notifies the handler's listeners.
        /// </summary>
        private class TextPropertiesRestore : RestoreObject
        {
            private TextPropertiesHandler mHandler;
            private V12Font mCurrentFont;
            private float mCurrentFontSize;
            private TextColor mCurrentColor;
            private float mCurrentLeading;
            private float mCurrentTracking;
            private float mCurrentFontWidth;
            private JustificationType mCurrentJustifyType;
            private float mCurrentLineWeight;

            public TextPropertiesRestore(TextPropertiesHandler handler)
            {
                mHandler = handler;
                // Taken through V12Font.Copy because SetCurrentValues changes Style and Name on
                // msCurrentFont in place. Holding the same reference would let those later edits
                // change the snapshot.
                mCurrentFont = V12Font.Copy(msCurrentFont);
                mCurrentFontSize = msCurrentFontSize;
                mCurrentColor = CurrentColor;
                mCurrentLeading = msCurrentLeading;
                mCurrentTracking = msCurrentTracking;
                mCurrentFontWidth = msCurrentFontWidth;
                mCurrentJustifyType = msCurrentJustifyType;
                mCurrentLineWeight = msCurrentLineWeight;
            }

            private void Swap()
            {
                V12Font tempFont = msCurrentFont;
                msCurrentFont = mCurrentFont;
                mCurrentFont = tempFont;

                float tempFontSize = msCurrentFontSize;
                msCurrentFontSize = mCurrentFontSize;
                mCurrentFontSize = tempFontSize;

                TextColor tempColor = CurrentColor;
                msCurrentColor = mCurrentColor;
                mCurrentColor = tempColor;

                float tempLeading = msCurrentLeading;
                msCurrentLeading = mCurrentLeading;
                mCurrentLeading = tempLeading;
                float tempTracking = msCurrentTracking;
                msCurrentTracking = mCurrentTracking;
                mCurrentTracking = tempTracking;

                float tempFontWidth = msCurrentFontWidth;
                msCurrentFontWidth = mCurrentFontWidth;
                mCurrentFontWidth = tempFontWidth;

                float tempLineWeight = msCurrentLineWeight;
                msCurrentLineWeight = mCurrentLineWeight;
                mCurrentLineWeight = tempLineWeight;

                JustificationType tempJusfityType = msCurrentJustifyType;
                msCurrentJustifyType = mCurrentJustifyType;
                mCurrentJustifyType = tempJusfityType;

                mHandler.OnTextPropertiesChangedEvent();
            }

            public override void Restore()
            {
                Swap();
            }

            public override void Redo()
            {
                Swap();
            }
        }

        /// <summary>
        /// Fixed in the constructor: true only when no list was passed.
        /// </summary>
        private bool mUseSelectionSet;
        private static Process msCharMapProcess;

        /// <summary>
        /// Static, so the entity being edited is shared by every handler. It is set back to null
        /// when geometry is released, when the first entity is removed, or when a channel rebuild
        /// leaves no entities.
        /// </summary>
        private static TextEntity mEditText;

        /// <summary>
        /// Channel change and editing events raise this event instead of notifying listeners
        /// directly.
        /// </summary>
        private DeferredEvent mDeferredEvent;

        /// <summary>
        /// Shared defaults for new text, read when nothing is selected. They are changed by
        /// commands and by caret moves while editing, and reset when a UI context is deleted.
        /// </summary>
        private static V12Font msCurrentFont;
        private static float msCurrentFontSize;
        private static TextColor msCurrentColor;
        private static float msCurrentLeading;
        private static float msCurrentTracking;
        private static float msCurrentFontWidth;
        /// <summary>
        /// The static constructor resets this to the same 0.71 through RestoreDefaultValues.
        /// </summary>
        private static float msCurrentLineWeight = 0.71f;
        private static JustificationType msCurrentJustifyType;
    }
}
