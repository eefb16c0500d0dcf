using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// The <see cref="ObjectCreationManager"/> class manages all things related to object creation.  It will set attribute values based on the state of the <see cref="Style"/> autolayer variable.
    /// </summary>
    public sealed class ObjectCreationManager
    {
		#region private variables

		/// <summary>
		/// Style applied to newly created objects; null means new objects take the layer's own
		/// style. Cleared whenever the active document changes.
		/// </summary>
		private static IAppearanceStyle mStyle;
		/// <summary>
		/// Holds the style parked by SuspendObjectCreation until ResumeObjectCreation restores it;
		/// only one level is kept, so a second suspend overwrites the first.
		/// </summary>
		private static IAppearanceStyle mSavedStyle;
		private static bool mFromCopy = false;
		private static bool mSavedFromCopy = false;
		private static bool mAutoLayer = true;
		private static bool mAutoLayerForAreaFill = true;
		private static bool mAutoLayerForObjectCreation = true;
        /// <summary>
        /// Set by ClearOldStyle when it removed a copied style from the layer collection, so
        /// PopOldStyle can add that style back when it is restored.
        /// </summary>
        private static bool mStyleRmoved = false;

		#endregion

		#region constructor

		/// <summary>
		/// Handlers are wired at startup because the active UI context may not exist when this type
		/// is first touched.
		/// </summary>
		static ObjectCreationManager()
		{
            Core.StartupEvent += Core_StartupEvent; 
        }

        private static void Core_StartupEvent(object source, EventArgs args)
        {
            Core.ActiveUIContext.DocumentChangedEvent += ActiveUIContext_DocumentChangedEvent;
        }

        private static void ActiveUIContext_DocumentChangedEvent(object source, DocumentChangedEventArgs args)
        {
            ClearOldStyle();
        }

        #endregion

        #region Public properites

		/// <summary>
		/// Gets or sets the current style used when creating an object.
		/// </summary>
		public static IAppearanceStyle Style
		{
			get 
			{
				// Reading the property swaps a style that merely equals a saved one for the saved
				// instance, so callers always see the collection's own object.
				IAppearanceStyle match = FindMathcingSavedStyle( mStyle );
				if( match != null )
				{
					SetStyle( match , false );
				}
				return mStyle; 
			}
			set { mStyle = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets the style of any newly created object.  This will clear out any old style.  
		/// </summary>
		/// <param name="style">The style all newly created object will take the form of.</param>
		/// <param name="fromCopy">If this is from a Copy Properites operation.</param>
        public static void SetStyle( IAppearanceStyle style , bool fromCopy )
        {
            // Setting the same instance again keeps the style, and only the copy flag is updated.
            if( style != mStyle )
            {
                if( style != null )
                {

                    Document doc = Core.ActiveUIContext.Document;
                    if( doc != null )
                    {
                        Layer layer = Core.ActiveUIContext.ActiveLayer;
                        // A style identical to the active layer's adds nothing, so it is stored as
                        // null and objects simply inherit the layer.
                        if( (layer != null) && layer.Style == style )
                        {
                            style = null;
                        }
                    }
                }

                // Must run before mStyle is replaced, because it inspects the old style and may
                // remove it from its collection.
                ClearOldStyle();
                mStyle = style;
            }
            mFromCopy = fromCopy;
        }

        private static void InternalSetStyle(IAppearanceStyle style, bool fromCopy)
        {
            mFromCopy = fromCopy;
            ClearOldStyle();
            mStyle = style;
        }

		public static void ObjectCreateMouseDown()
		{
			// Starting a new object while something is selected discards any style picked up by
			// Copy Properties.
			if( Core.ActiveUIContext.SelectionSet.Count > 0 )
			{
				//User is clearing old selection and begining a new object create..., clear the copy prooperties information cause they obviously don't want it...
				ClearOldStyle();
			}


			Core.ActiveUIContext.SelectionSet.ClearIfNeeded();

		}

		public static void ClearOldStyle()
		{
            mStyleRmoved = false;
            if( mStyle != null )
			{
				// Only a copied style that nothing uses is removed, and only from the layer
				// collection; styles from other collections are left alone.
				if( mFromCopy && (!mStyle.IsStyleUsed()) )
				{
					IAppearanceStyleCollection col = mStyle.GetStyleCollection();
					if( (col != null) && (col.ID == AppearanceStyleCollectionIDs.Layers) && col.Contains(mStyle) )
					{
                        mStyleRmoved = true;
						col.Remove( mStyle );
					}
				}
				mStyle = null;
			}
		}

		private static void PushOldStyle()
		{
			mSavedStyle = mStyle;
			mSavedFromCopy = mFromCopy;
			ClearOldStyle();
		}

		private static void PopOldStyle()
		{
            // Captured before ClearOldStyle, which resets the flag.
            bool removed = mStyleRmoved;

			ClearOldStyle();
			if( mSavedStyle != null )
			{
				InternalSetStyle( mSavedStyle , mSavedFromCopy );
				mSavedStyle = null;

                // The saved style was removed from its collection when it was suspended, so it is
                // re-added to keep it a saved style while it is in use again.
                if (removed)
                {
                    IAppearanceStyleCollection col = GetActiveStyleCollection();
                    if (col != null)
                    {
                        col.Add(mStyle);
                    }
                }
			}
		}

		/// <summary>
		/// Starts object creation.  Clears the selection if needed and marks the object creation tool as active.
		/// </summary>
        public static void StartObjectCreation()
        {
            Core.ActiveUIContext.SelectionSet.ClearIfNeeded();
            UIEventsManager.TriggerEvent("LANDEFEN.UIEvents.ObjectCreationStarted", null, EventArgs.Empty);
		    App.ObjectCreationToolIsActive = true;
	    }

        /// <summary>
		/// Ends object creation.
		/// </summary>
        public static void EndObjectCreation()
        {
            App.ObjectCreationToolIsActive = false;
            UIEventsManager.TriggerEvent("LANDEFEN.UIEvents.ObjectCreationEnded", null, EventArgs.Empty);
	    }

		/// <summary>
		/// Re-instates the style that was stored when <see cref="SuspendObjectCreation"/> was called
		/// </summary>
		public static void ResumeObjectCreation()
		{
			PopOldStyle();
		    App.ObjectCreationToolIsActive = true;
	    }

		/// <summary>
		/// Suspends current style.
		/// </summary>
		/// <remarks>After calling this method you must make a call to <see cref="ResumeObjectCreation"/> in order for the suspended style to be in effect.  The suspended style will
		/// take effect when you call <see cref="ResumeObjectCreation"/>.</remarks>
		public static void SuspendObjectCreation()
		{
			PushOldStyle();
            App.ObjectCreationToolIsActive = false;
		}

        /// <summary>
        /// Gets or Sets the AutoLayer mode.
        /// </summary>
        /// 
        /// <remarks>If the AutoLayer mode is on and a new style is set whenever an object is created it will try and create that object on an existing AutoLayer of the proper style.  If one can not
        /// be found, an AutoLayer will be created for the desired style and any objects that are created with that style will be created on the same AutoLayer</remarks>.
        ///
        public static bool AutoLayer
        {
            get
            {
                return mAutoLayer;
            }
            set
            {
                mAutoLayer = value;
            }
        }

        /// <summary>
        /// Per command AutoLayer ON/OFF for object creation. 
        /// </summary>
        /// 
        /// <remarks>
        /// This setting is valid only when the global AutoLayer setting is on. This setting will not have any 
        /// effect if global AutoLayer setting is off.
        /// </remarks>
        public static bool AutoLayerForObjectCreation
        {
            get
            {
                return mAutoLayerForObjectCreation;
            }
            set
            {
                mAutoLayerForObjectCreation = value;
            }
        }

        /// <summary>
        /// Per command AutoLayer ON/OFF for areafill.
        /// </summary>
        /// <remarks>
        /// This setting is valid only when the global AutoLayer setting is on. This setting will not have any 
        /// effect if global AutoLayer setting is off.
        /// </remarks>
        public static bool AutoLayerForAreaFill
        {
            get
            {
                return mAutoLayerForAreaFill;
            }
            set
            {
                mAutoLayerForAreaFill = value;
            }
        }

        #endregion

        #region Private static Methods

        
        /// <summary>
        /// Determines what <see cref="Layer"/> the new <see cref="Entity"/> should be created on.  If the current layer is not an autolayer, has no contents and has no style, the current layer will
        /// be returned.  If the current layer is no an autolayer and has no contents however has a style, the active style is saved into the current layer and then the current layer is returned.  If
        /// the current layer is not auto and has contents, a new <see cref="AutoLayer"/> is returned (and created is necessary).
        /// </summary>
        /// <returns></returns>
        public static Layer GetObjectCreationLayer()
        {
            // Both the global and the per-command switch must be on; either one off sends creation
            // to the active layer.
            if( !(mAutoLayer && mAutoLayerForObjectCreation) )
            {
                return GetActiveLayer();
            }
            return GetAutoLayer();
        }

        private static Layer GetActiveLayer()
        {
            Layer activeLayer = Core.ActiveUIContext.ActiveLayer;
            // An empty active layer takes over the current style instead of spawning a new layer.
            if( (activeLayer.Nodes.Count == 0) && (mStyle != null) )
            {
                //SAVE THE CURRENT STYLE OF ACTIVE LAYER
                SaveStyle();

                // SaveStyle may have replaced or cleared mStyle through SetStyle, so it is checked
                // again.
                if( mStyle != null )
                {
                    activeLayer.SetStyle( mStyle );
                }
            }
            return activeLayer;
        }

        private static void SaveStyle()
        {
			IAppearanceStyle matching = FindMathcingSavedStyle(mStyle);
			if (matching != null)
			{
				SetStyle(matching, false);
				return;
			}

            IAppearanceStyleCollection col = GetActiveStyleCollection();
            if (col == null)
            {
                return;
            }

            // A name clash only counts when the style block matches as well; the clashing style is
            // renamed before it is added so the two stay apart.
            if (!col.Contains(mStyle))
            {
                if (SavedStyleHasStyleWithSameName(mStyle))
                {
                    string newStyleName = Core.ActiveUIContext.NameManager.GenerateName(mStyle.Name, mStyle.NameSpaceID);
                    mStyle.Name = newStyleName;
                }

                col.Add(mStyle);
            }
        }

        private static IAppearanceStyleCollection GetActiveStyleCollection()
        {
            // Drawing editors keep styles in the layer collection and 3D views in the materials
            // collection; any other editor has none, and callers treat null as nothing to save or
            // match.
            if (Core.ActiveUIContext.EditorType == UIContextEditorType.Drawing)
                return LANDEFEN.CoreApi.Appearances.StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.Layers);
            else if (Core.ActiveUIContext.EditorType == UIContextEditorType.ThreeDView)
                return LANDEFEN.CoreApi.Appearances.StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.Materials);

            return null;
        }

        public static bool SavedStyleHasStyleWithSameName(IAppearanceStyle style)
        {
            IAppearanceStyleCollection col = GetActiveStyleCollection();

            if (col == null)
                return false;

            foreach (IAppearanceStyle existingStyle in col)
            {
                if (existingStyle.Name == style.Name &&
                    existingStyle.StyleBlock == style.StyleBlock)
                {
                    return true;
                }
            }
            return false;
        }

        public static Layer GetAreaFillCreationLayer()
        {
            if (!(mAutoLayer && mAutoLayerForAreaFill))
            {
                return GetActiveLayer();
            }
            return GetAutoLayer();
        }

        private static Layer GetAutoLayer()
        {
            if (Core.ActiveUIContext.Document == null)
            {
                return null;
            }

            Layer activeLayer = Core.ActiveUIContext.ActiveLayer;

            // Switch to the saved equivalent first so the layer checks below compare against the
            // collection instance.
            if ( mStyle != null )
            {
                IAppearanceStyle match = FindMathcingSavedStyle(mStyle);
                if (match != null)
                {
                    SetStyle(match, false);
                }
            }




            //IF AUTOLAYER MODE IS OFF
            //OR IF THERE IS NO STYLE SET
            if (!mAutoLayer || mStyle == null)
            {
                //IF THE ACTIVE LAYER HAS NO CONTENTS AND A STYLE IS SET
                if (activeLayer.Nodes.Count == 0 && mStyle != null)
                {
                    //SAVE THE CURRENT STYLE OF ACTIVE LAYER
                    SaveStyle();

                    if (mStyle != null)
                    {
                        activeLayer.SetStyle(mStyle);
                        activeLayer.AutoLayer = true;
                    }

                    return activeLayer;
                }

                //ELSE JUST RETURN THE ACTIVE LAYER
                return activeLayer;
            }



            //IF THE ACTIVE LAYER HAS NO CONTENTS
            if (activeLayer.Nodes.Count == 0)
            {
                //SAVE THE CURRENT STYLE OF ACTIVE LAYER
                SaveStyle();

                if (mStyle != null)
                {
                    activeLayer.SetStyle(mStyle);
                    activeLayer.AutoLayer = true;
                }

                return activeLayer;
            }


            ANodeContainer activeContainer = Core.ActiveUIContext.ActiveContainer;
            //IF ACTIVE LAYER HAS CONTENTS AND ACTIVE LAYER STYLE IS THE SAME AS THE STYLE TO BE CREATED
            if ((activeLayer.Nodes.Count > 0) && (activeLayer.Style == mStyle))
            {
                // This cannot be true inside the enclosing test, so the block never runs.
                if (mStyle != activeLayer.Style)
                {
                    //SAVE THE CURRENT STYLE OF ACTIVE LAYER
                    SaveStyle();

                    if (mStyle != null)
                    {
                        activeLayer.SetStyle(mStyle);
                    }
                }

                return activeLayer;
            }

            //ELSE WE NEED TO ACTUALLY HAVE AN AUTOLAYER
            FindAutoLayerVisiter visitor = new FindAutoLayerVisiter(mStyle);

            //SAVE THE CURRENT STYLE OF ACTIVE LAYER
            SaveStyle();
            // This traversal's result is not used; FindAutoLayer runs its own search.
            ForwardTraverser.Traverse(activeContainer, visitor);
            Layer activeAutoLayer = FindAutoLayer(mStyle, activeContainer);
            if (activeAutoLayer == null)
            {
                return CreateNewAutoLayer(activeLayer);
            }

            // A hidden matching auto layer is made visible again, so new objects never land out of
            // sight.
            if ( activeAutoLayer.Visibility == false )
            {
                activeAutoLayer.Visibility = true;
            }

            return activeAutoLayer;
        }

		public static IAppearanceStyle FindMathcingSavedStyle( IAppearanceStyle style )
		{
			if( style == null )
			{
				return null;
			}

			IAppearanceStyleCollection col = GetActiveStyleCollection();
			if( col == null )
			{
				return null;
			}

			// A style that is already in the collection needs no substitute, so null is returned.
			if( col.Contains(style) )
			{
				return null;
			}

			foreach( IAppearanceStyle existingLayer in col )
			{
                // A match needs equal attributes and the same style block; the first one in
                // collection order wins.
                if ( StyleManager.EqualityComparer.Equals(style, existingLayer) &&
                    existingLayer.StyleBlock == style.StyleBlock)
                {
                    return existingLayer;
                }
			}

			return null;
		}

		private static Layer CreateNewAutoLayer(Layer activeLayer)
		{
			//INSERT THE NEW AUTOLAYER AT THE CURRENT ACTIVE LAYER
			int insertIndex = -1;
			ANodeContainer commonParent = activeLayer.Container;
			// If the active layer is not found, insertIndex stays -1 and insertAfter stays null.
			insertIndex = commonParent.IndexOf( activeLayer );

			INode insertAfter = null;
			if( insertIndex >= 0 )
			{
				insertAfter = commonParent.Nodes[insertIndex] as INode;
			}

			string newAutoLayerName = StringTable.GetString( "AutoLayerName" );
			Layer newAutoLayer = Core.ActiveUIContext.ObjectCreator.CreateLayer( mStyle );
			newAutoLayer.Name = Core.ActiveUIContext.NameManager.GenerateName( newAutoLayerName , newAutoLayer.NameSpaceID );
			newAutoLayer.AutoLayer = true;
			int index = commonParent.AddItem( newAutoLayer );
			//the container may have reoredered this layer, record (happens when certain ways to add nodes are performed on a 
			//protected container).... Ex: such a way to add a node that causes reorder... commonParent.Nodes.Add( newAutoLayer);  ... Bad!
			commonParent.ReorderItem( index , insertIndex );

			// The restore record is only queued while an undoable operation is being recorded.
			if( Core.UndoManager.IsRecording )
				Core.UndoManager.Put( new AutoLayerRestore( newAutoLayer ) );

			return newAutoLayer;
		}

		public static Layer FindAutoLayer(IAppearanceStyle style, ANodeContainer container)
		{
			FindAutoLayerVisiter visitor = new FindAutoLayerVisiter(style);
			ForwardTraverser.Traverse( container , visitor );
			return visitor.FoundLayer;
		}

        #endregion

        #region autolayer restore

        private class AutoLayerRestore : RestoreObject
        {
            public AutoLayerRestore(Layer l)
            {
                mLayer = l;
                mStyle = l.Style;
            }

            public override void Restore()
            {
                if (Core.ActiveUIContext.Document == null)
                {
                    return;
                }

                if (Core.ActiveUIContext.ActiveLayer == null)
                {
                    return;
                }

                // Undo gives the layer the active layer's style rather than removing it.
                mLayer.SetStyle(Core.ActiveUIContext.ActiveLayer.Style);
            }

            public override void Redo()
            {
                if (Core.ActiveUIContext.Document == null)
                {
                    return;
                }

                mLayer.SetStyle(mStyle);
            }
            private Layer mLayer;
            private IAppearanceStyle mStyle;
        }

        #endregion

        #region Traverser

        private class FindAutoLayerVisiter : SceneGraphVisitor
        {
            public FindAutoLayerVisiter(IAppearanceStyle style)
            {
                mStyle = style;
            }

            public Layer FoundLayer
            {
                get
                {
                    return mFoundLayer;
                }
            }

            public override TraversalAction PreVisitLayer(Layer layer)
            {
                // The first auto layer in forward traversal order with an equal style and the same
                // style block is taken, and the search stops there.
                if (layer.AutoLayer && StyleManager.EqualityComparer.Equals(layer.Style, mStyle) 
						&& layer.Style.StyleBlock == mStyle.StyleBlock)
                {
                    mFoundLayer = layer;
                    return TraversalAction.StopTraversing;
                }

                return TraversalAction.ContinueTraversing;
            }

            private IAppearanceStyle mStyle;
            private Layer mFoundLayer;
        }
        #endregion
    }
}
