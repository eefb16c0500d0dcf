/*
 * Static registry that holds UI handlers, widget generators, custom-tab handlers and menu sites,
 * and that builds parameter panels from them. Each Register method creates one instance of the
 * given type and files it by category and by the key the instance reports. GenerateUI takes a
 * handler from the class chain first and then from the interfaces. When no handler builds custom
 * UI, it falls back to widgets built per socket or per property, and it returns a ColumnShelfPanel
 * whose disposal calls the handler's DestroyUI. The handler tables are created only when the first
 * handler is registered, so registration must come before any lookup. Widgets for sockets of one
 * proc node can be linked through Control.Tag, so that a bool socket enables or disables its
 * sibling widgets.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;

using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ElementPropertyManager;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Summary description for UIManager.
	/// </summary>
	public sealed class UIManager
	{
		/// <summary>
		/// Fetched from the preferences manager on the first Preferences access and reused on every
		/// later access.
		/// </summary>
		private static UIPreferences msUIPrefs=null;
		public static UIPreferences Preferences
		{
			get
			{
				if(msUIPrefs==null)
				{
					msUIPrefs=(UIPreferences)Core.PreferencesManager["Preferences.Core.UI"];
				}
				return msUIPrefs;
			}
		}

		/// <summary>
		/// Maps a category name to its handlers. Ordinary categories and "Pipelines" hold a
		/// Hashtable from HandlerFor to a single handler, while "Aggregator" holds an ArrayList of
		/// handlers.
		/// </summary>
		static Hashtable msUIHandlerCategories=null;
		/// <summary>
		/// Lookups in GetWidgetHandler index this table by Type objects, so a generator is found
		/// only when its HandlerFor yields the Type itself.
		/// </summary>
		static Hashtable msWidgetHandlers=null;
		/// <summary>
		/// Handlers with CustomTab set, kept as an ArrayList per HandlerFor; they are read only
		/// through CustomTabHandlers.
		/// </summary>
		static Hashtable msCustomTabHandlers=null;	

		/// <summary>
		/// Creates an instance of t, which needs a parameterless constructor, and appends it to the
		/// list. Registering the same type twice adds two entries.
		/// </summary>
		public static void RegisterAggregatorUIHandler(Type t)
		{	
			if(msUIHandlerCategories==null)
				msUIHandlerCategories=new Hashtable();

			AAggregatorUIHandler h=(AAggregatorUIHandler)Activator.CreateInstance(t);
			ArrayList col=(ArrayList)msUIHandlerCategories["Aggregator"];
			if(col==null)
			{
				col=new ArrayList();
				msUIHandlerCategories["Aggregator"]=col;
			}

			col.Add(h);
		}

		public static ArrayList AAggregatorUIHandlers
		{
			get
			{
				// Creates the "Aggregator" list on demand, so callers always get a list, which is
				// empty when nothing was registered.
				if (msUIHandlerCategories["Aggregator"] == null)
				{
					ArrayList newAList = new ArrayList();
					msUIHandlerCategories.Add("Aggregator", newAList);
				}

				return (ArrayList) msUIHandlerCategories["Aggregator"];
			}
		}
		
		/// <summary>
		/// Custom-tab handlers go only into the custom-tab table and return early. All other
		/// handlers are stored by Category and then by HandlerFor, and a later registration for the
		/// same key replaces the earlier one. HandlerFor must equal a Type.FullName for
		/// GetUIHandler to match it.
		/// </summary>
		public static void RegisterUIHandler(Type t)
		{		
			AUIHandler h=(AUIHandler)Activator.CreateInstance(t);
			if(h.CustomTab)
			{
				if(msCustomTabHandlers==null)
					msCustomTabHandlers=new Hashtable();

				ArrayList col=(ArrayList)msCustomTabHandlers[h.HandlerFor];
				if(col==null)
				{
					col=new ArrayList();
					msCustomTabHandlers[h.HandlerFor]=col;
				}

				col.Add(h);
				return;
			}

			if(msUIHandlerCategories==null)
				msUIHandlerCategories=new Hashtable();

			Hashtable col2=(Hashtable)msUIHandlerCategories[h.Category];
			if(col2==null)
			{
				col2=new Hashtable();
				msUIHandlerCategories[h.Category]=col2;
			}	

			col2[h.HandlerFor]=h;
		}

		/// <summary>
		/// Uses the same keyed storage as RegisterUIHandler, but always under "Pipelines". The
		/// stored instance acts only as a prototype, because GetPipelineUIHandler returns a fresh
		/// instance of its type.
		/// </summary>
		public static void RegisterPipelineUIHandler(Type t)
		{	
			if(msUIHandlerCategories==null)
				msUIHandlerCategories=new Hashtable();

			APipelineUIHandler h=(APipelineUIHandler)Activator.CreateInstance(t);
			Hashtable col=(Hashtable)msUIHandlerCategories["Pipelines"];
			if(col==null)
			{
				col=new Hashtable();
				msUIHandlerCategories["Pipelines"]=col;
			}
			
			col[h.HandlerFor]=h;
		}

		public static void RegisterWidgetHandler(Type t)
		{
			if(msWidgetHandlers==null)
				msWidgetHandlers=new Hashtable();

			AWidgetGenerator h=(AWidgetGenerator)Activator.CreateInstance(t);

			// The last generator registered for a given HandlerFor wins.
			msWidgetHandlers[h.HandlerFor]=h;
		}

		public static IEnumerable UIHandlerCategories
		{
			get
			{
				return msUIHandlerCategories.Keys;
			}
		}		

		/// <summary>
		/// Registering an existing siteID replaces its MenuSite. defaultActionID is used only until
		/// a stored default exists for the site.
		/// </summary>
		public static void RegisterMenuSite(string siteID,string siteName,string defaultActionID)
		{
			MenuSite ms=new MenuSite(siteID,siteName,defaultActionID);
			msMenuSites[siteID]=ms;
		}

		public static MenuSite GetMenuSite(string siteID)
		{
			// Returns null for an unknown siteID.
			return (MenuSite)msMenuSites[siteID];
		}

		/// <summary>
		/// Gets a collection of all menu site identifiers.
		/// </summary>
		public static IEnumerable AllMenuSiteIDs
		{
			get
			{
				return msMenuSites.Keys;
			}
		}		
				
		public static IEnumerable GetUIHandlers(string category)
		{
			Hashtable hc=(Hashtable)msUIHandlerCategories[category];
			if(hc==null)
				throw new ArgumentException("There are no UI handlers registered for this category");

			// Returns the stored handler instances themselves, not fresh copies.
			return hc.Values;
		}

		public static AUIHandler GetUIHandler(string category,object obj)
		{
			Hashtable hc=(Hashtable)msUIHandlerCategories[category];
			if(hc==null)
				throw new ArgumentException("There are no UI handlers registered for this category");

			AUIHandler h=null;
			// Walks the exact runtime type and then each base class by FullName. For a class C
			// derived from B where only B is registered, C misses and B matches, and the
			// interfaces are never tried.
			for(Type t=obj.GetType();t!=null;t=t.BaseType)
			{
				h=(AUIHandler)(hc[t.FullName]);
				if(h!=null)
					break;
			}

			if(h==null)
			{
				MetaDataCache md=MetaDataCache.GetMetaData(obj.GetType());

				//the concat everything contains the interfaces of super classes last
				//we want to test with the most derived interface first
				Type[] interfaces=md.Interfaces;
				// Scanned from the end of the list, so the interfaces of the most derived class
				// are tested before those of its base classes.
				for(int i=interfaces.Length-1;i>=0;i--)
				{
					Type interf=interfaces[i];
					h=(AUIHandler)(hc[interf.FullName]);
					if(h!=null)
						break;
				}				
			}

			// A handler that is not Static is a prototype, so each call builds a new instance and
			// per-panel state is not shared. Static handlers are returned as stored, and null is
			// returned when nothing matched.
			if(h!=null && !h.Static)
				return (AUIHandler)Activator.CreateInstance(h.GetType());
			else return h;
		}

		public static IWidget GenerateElementPropertyUI(object container,AElementProperty property)
		{
			// The generator is used directly, so one must be registered for the property's type,
			// one of its bases or one of its interfaces.
			AWidgetGenerator wh=GetWidgetHandler(property.GetType());

			return wh.CreateWidget(container,property);
		}

		/// <summary>
		/// Gets the UI handler for the Pipeline object
		/// </summary>
		/// <param name="obj">Pipeline object to get the UI handler for</param>
		/// <returns>null if non exist</returns>
		public static APipelineUIHandler GetPipelineUIHandler(IPipeline obj)
		{
			Hashtable hc=(Hashtable)msUIHandlerCategories["Pipelines"];
			if(hc==null)
				throw new ArgumentException("There are no UI handlers registered for this category");

			APipelineUIHandler h=null;
			// Only the class chain is searched, not the interfaces. A match always yields a new
			// instance, whatever the prototype's Static flag says.
			for(Type t=obj.GetType();t!=null;t=t.BaseType)
			{
				h=(APipelineUIHandler)hc[t.FullName];
				if(h!=null)
					break;
			}

			if(h==null)
			{
				return null;
			}

			return (APipelineUIHandler)Activator.CreateInstance(h.GetType());
		}

		public static bool HasCategory(string category)
		{
			// True once any handler has been registered under category, including "Aggregator".
			Hashtable hc=(Hashtable)msUIHandlerCategories[category];
			if(hc==null)
				return false;

			return true;

		}

		private static void CreateGridLabel(AutoLayoutPanel ui,string text)
		{
			Label l=new V12Label();
			l.Text=text;
			l.TextAlign=ContentAlignment.MiddleLeft;
			ui.Append(l);
		}

		public static Control GenerateUI(AutoLayoutPanel ui,object obj)
		{
			return GenerateUI(ui,obj,"Category.UIHandler.ParameterPanel");
		}
	
		public static Control GenerateUI(AutoLayoutPanel ui,object obj,string category)
		{
			return GenerateUI(ui,new object[]{obj},category);		
		}

		private static int GetNumColumns(Control ui)
		{
			// The column count is fixed at 2, whatever ui is.
			return 2;
		}
	  
		public static Control GenerateUI(AutoLayoutPanel ui,object[] objs,string category)
		{	
			
			ColumnShelfPanel grid=new ColumnShelfPanel();			
			// Layout stays suspended while children are added; it is resumed only on the path that
			// returns the panel.
			grid.SuspendLayout();
			grid.Text=objs[0].ToString();
			grid.UseRollupTitle=true;
			grid.NumColumns=GetNumColumns(ui);
			grid.ColumnWidth=5;

			// Lets PanelDisposed call the handler's DestroyUI when the panel is disposed.
			grid.Disposed+= new EventHandler(PanelDisposed);


			bool customUI=false;
			AUIHandler h=GetUIHandler(category,objs[0]);
			// This fallback is reached only when the requested category exists but has no handler
			// matching the object, because GetUIHandler throws for an unknown category.
			if(h==null && category!="Category.UIHandler.ParameterPanel")		//if it cant find the category it will default to the category.UIHandler.ParameterPanel
				h=GetUIHandler("Category.UIHandler.ParameterPanel",objs[0]);

			if(h!=null)
			{																
				// With several objects the array overload gets them all, but the title, the
				// handler choice and the auto UI use only objs[0].
				if(objs.Length>1)
				{
					customUI=h.GenerateUI(objs,grid);
				}
				else
				{
					customUI=h.GenerateUI(objs[0],grid);
				}

				if(customUI)
				{
					// HandlerInfo is stored only when the handler built custom UI. DestroyUI later
					// gets the same argument that GenerateUI was given, the array or the single
					// object.
					grid.Tag=new HandlerInfo(h,objs.Length>1?(object)objs:objs[0]);
				}
			}
						
			AProcNode pn=objs[0] as AProcNode;
			Properties pref=objs[0] as Properties;

			// Auto UI fallback: a proc node gets one widget per AutoUI socket and a Properties
			// object gets one per property. Any other object gets nothing here.
			if(!customUI)
			{
				if(pn!=null)
				{
					GenerateAutoUI(pn,grid);
				}
				else if(pref!=null)
				{
					GenerateAutoUI(pref,grid);
				}
			}

			if(pn!=null && !customUI)
			{
				AddSocketButtons(pn,grid);
			}

			if (grid.Controls.Count>1)			// AutoLayoutPanel always contains a control - automatically
			{										// added - so when not panels are built it will have a count of 1			
				if(ui!=null)
				{
					// The panel is sized to its grid height plus the rollup margin. With a null ui
					// the panel is still returned, for the caller to place.
					ui.AddControlLeftRightTop(grid, grid.TotalGridHeight + UIInfo.RollupMargin);
				}

				grid.ResumeLayout();
				return grid;
			}
			else
				return null;
		}

		/// <summary>
		/// Recursively collects the names of the InSockets targeted by IWidget controls at any
		/// depth, so AddSocketButtons can skip sockets that already have a widget.
		/// </summary>
		private static void FindSocketWidgets(Control c,StringCollection sockets)
		{
			IWidget w=c as IWidget;
			if(w!=null)
			{
				InSocket socket=w.Target as InSocket;
				if(socket!=null)
					sockets.Add(socket.Name);
			}

			foreach(Control child in c.Controls)
			{
				FindSocketWidgets(child,sockets);
			}
		}

		private static bool DontShowSocket(InSocket sock,StringCollection sockets)
		{
			// No extra button is shown when a socket has AutoUI off, is an array socket, already
			// has a widget of its name, or cannot be rewired from the UI.
			if(sock.InSocketDesc.AutoUI==false || sock is InSocketArray || sockets.Contains(sock.Name) || !sock.IsUIRewirable)
				return true;
			else 
				return false;
		}



		private static void AddSocketButtons(AProcNode pn,AutoLayoutPanel panel)
		{
			// Both the preference and the debug flag must be true before any button is added.
			if(!Preferences.UseSocketButtons)
				return;

			if(!Core.CorePreferencesManager.DebugFlag["ShowAllSocketsInParamPanel"])
				return;

			//get the current sockets
			StringCollection sockNames=new StringCollection();
			FindSocketWidgets(panel,sockNames);

			bool hasSockets=false;
			// The first pass only checks whether any socket qualifies, so no separator is added
			// when there are no buttons to follow it.
			foreach(InSocket sock in pn.InSockets)
			{
				if(!DontShowSocket(sock,sockNames))
				{
					hasSockets=true;
					break;
				}
			}


			if(!hasSockets)
				return;

			// The separator goes in only when socket widgets sit above the buttons.
			if(sockNames.Count>0)
			{
				Separator sep=new Separator();
				panel.AddControlLeftRightTop(sep,10);
			}

			foreach(InSocket sock in pn.InSockets)
			{
				if(!DontShowSocket(sock,sockNames))
				{
					GenerateSocketButton(sock,panel);
				}
			}	
		}
		
		/// <summary>
		/// Kept in the panel's Tag to pair a handler with the object or array it built UI for, so
		/// PanelDisposed can pass both to DestroyUI.
		/// </summary>
		internal class HandlerInfo
		{
			internal AUIHandler mHandler;
			internal object mObj;

			public HandlerInfo(AUIHandler handler,object obj)
			{
				mHandler=handler;
				mObj=obj;
			}
		}

		private static void PanelDisposed(object sender,EventArgs args)
		{
			ColumnShelfPanel panel=(ColumnShelfPanel)sender;
			HandlerInfo info=panel.Tag as HandlerInfo;
			if(info!=null)
			{
				info.mHandler.DestroyUI(info.mObj,panel);
				// Clearing Tag after DestroyUI drops the references to the handler and the
				// objects.
				panel.Tag=null;
			}
		}

		/// <summary>
		/// Depth-first search used by AddSocketButton, so a widget that already contains a
		/// SocketButton is not wrapped a second time.
		/// </summary>
		private static bool ContainsSocketButton(Control c)
		{
			if(c is SocketButton)
				return true;
			foreach(Control child in c.Controls)
			{
				if(ContainsSocketButton(child))
					return true;
			}

			return false;
		}


		public static void GenerateAutoUI(AProcNode pn,AutoLayoutPanel panel)
		{						
			// Only sockets with AutoUI true are passed on, and GenerateSocketUI skips array
			// sockets by itself.
			foreach(InSocket sock in pn.InSockets)
			{					
				if(sock.InSocketDesc.AutoUI==true)
				{
					GenerateSocketUI(sock,panel);
				}
			}
		}

		public static void GenerateAutoUI(Properties pref,AutoLayoutPanel panel)
		{		
			// Properties with no generator are skipped, since GeneratePropertyUI returns null for
			// them.
			foreach(PropertyAttribute prop in pref.AllProperties)
			{
				GeneratePropertyUI(pref,prop,panel);
			}
		}

		/// <summary>
		/// A WidgetPanel spans the row at its grid height. A double-width Column panel takes its
		/// grid height plus the rollup margin, and any other double-width control takes one row.
		/// Single-width controls go through Append. Returns null when no generator exists or the
		/// generator builds no widget.
		/// </summary>
		public static IWidget GeneratePropertyUI(Properties pref,PropertyAttribute prop,AutoLayoutPanel panel)
		{		
			AWidgetGenerator h=GetWidgetHandler(prop.GetType());
			if(h!=null)
			{
				IWidget ww=h.CreateWidget(pref,prop);
				if(ww==null)
					return null;

				Control c=ww.Control;
				WidgetPanel p=c as WidgetPanel;
				if(p!=null)
				{
					panel.AddControlLeftRightTop(p,p.TotalGridHeight);
				}
				else if(ww.DoubleWidth)
				{
					AutoLayoutPanel lp=c as AutoLayoutPanel;
					if (lp != null && lp.Style == AutoLayoutPanelStyle.Column) 
					{
						panel.AddControlLeftRightTop(c, lp.TotalGridHeight + UIInfo.RollupMargin);						
					}
					else
					{						
						panel.AddControlLeftRightTop(c, UIInfo.RowHeight(1));
					}
				}
				else
				{
					panel.Append(c);
				}

				// OwningPanel is recorded so that FindSiblingWidget can later search the same
				// panel.
				ww.OwningPanel=panel;
				return ww;
			}
			else
			{
				return null;
			}
		}


		public static AWidgetGenerator GetWidgetHandler(Type type)
		{
			Type t;
			// Looks up the class chain by exact Type key first. For a type D derived from B, where
			// both implement interface I, a generator under B wins over one under I.
			for(t=type;t!=null;t=t.BaseType)
			{
				AWidgetGenerator w=(AWidgetGenerator)(msWidgetHandlers[t]);
				if(w!=null)
					return w;
			}

			MetaDataCache md=MetaDataCache.GetMetaData(type);				

			//the concat everything contains the interfaces of super classes last
			//we want to test with the most derived interface first
			Type[] interfaces=md.Interfaces;
			for(int i=interfaces.Length-1;i>=0;i--)
			{
				Type interf=interfaces[i];
				// IWidgetDescriptor is never used as a match key.
				if(interf != typeof(IWidgetDescriptor))
				{
				AWidgetGenerator w=(AWidgetGenerator)msWidgetHandlers[interf];
				if(w!=null)
					return w;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the control to place. The widget is wrapped in a SocketHolder with a button
		/// unless buttons are turned off or the widget already holds one.
		/// </summary>
		private static Control AddSocketButton(IWidget widget,InSocket sock)
		{
			if(!Preferences.UseSocketButtons)
				return (Control)widget;

			if(ContainsSocketButton((Control)widget))
				return (Control)widget;

			return new SocketHolder(widget,sock);
		}		

		/// <summary>
		/// Placement follows the same rules as GeneratePropertyUI, except that non-WidgetPanel
		/// widgets are first wrapped by AddSocketButton. Sizing reads the inner control c, while
		/// the wrapper is what gets placed. Array sockets get no UI.
		/// </summary>
		public static IWidget GenerateSocketUI(InSocket socket,AutoLayoutPanel panel)
		{
			if(socket is InSocketArray)
				return null;

			InSocketDesc desc=socket.InSocketDesc;
			
			AWidgetGenerator h=GetWidgetHandler(desc.GetType());
			if(h!=null)
			{
				IWidget ww=h.CreateWidget(socket,desc);
				if(ww==null)
					return null;

				Control c=ww.Control;
				WidgetPanel p=c as WidgetPanel;
				if(p!=null)
				{
					panel.AddControlLeftRightTop(p,p.TotalGridHeight);
				}
				else
				{	
					Control add=AddSocketButton(ww,socket);
					if(ww.DoubleWidth)
					{
						AutoLayoutPanel lp=c as AutoLayoutPanel;
						if (lp != null && lp.Style == AutoLayoutPanelStyle.Column) 
						{
							panel.AddControlLeftRightTop(add, lp.TotalGridHeight + UIInfo.RollupMargin);						
						}
						else
						{						
							panel.AddControlLeftRightTop(add, UIInfo.RowHeight(1));
						}
					}
					else
					{
						panel.Append(add);
					}
				}

				ww.OwningPanel=panel;
				return ww;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Builds a row with a SocketButton on the right, half a column wide and one row high, and
		/// a bordered label with the socket name filling the rest. Does nothing when socket buttons
		/// are turned off.
		/// </summary>
		public static void GenerateSocketButton(InSocket socket,AutoLayoutPanel panel)
		{
			if(!Preferences.UseSocketButtons)
				return;

			Label l=new V12Label();
			l.Text=socket.Name;
			l.TextAlign=ContentAlignment.MiddleLeft;
			l.BorderStyle=BorderStyle.FixedSingle;

			AutoLayoutPanel add=new AutoLayoutPanel(AutoLayoutPanelStyle.Row);

			SocketButton b=new SocketButton(socket,null);			
			add.AddControlRightTop(b,UIInfo.ColumnWidth(1)/2,UIInfo.RowHeight(1));
						
			add.AddControlLeftRightTop(l,UIInfo.RowHeight(1));

			panel.Append(add);
		}

		public static void AddSocketControl(InSocket socket,AutoLayoutPanel panel,V12Control control)
		{
			// A null control falls back to the plain socket-button row. Otherwise the control
			// fills the row, and a button is added only when the preference is on.
			if(control==null)
			{
				GenerateSocketButton(socket,panel);
			}
			else
			{
				AutoLayoutPanel add=new AutoLayoutPanel(AutoLayoutPanelStyle.Row);

				if(Preferences.UseSocketButtons)
				{
					SocketButton b=new SocketButton(socket,null);			
					add.AddControlRightTop(b,UIInfo.ColumnWidth(1)/2,UIInfo.RowHeight(1));
				}


				add.AddControlLeftRightTop(control,UIInfo.RowHeight(1));
				panel.Append(add);
			}
		}

		/// <summary>
		/// Resolves name against the proc node that owns the widget's socket, then searches the
		/// panel the widget was placed in. Returns null when the widget's target is not an InSocket
		/// or no widget there targets the sibling.
		/// </summary>
		public static IWidget FindSiblingWidget(IWidget widget,string name)
		{
			AutoLayoutPanel panel=widget.OwningPanel;

			InSocket sock=widget.Target as InSocket;
			if(sock==null)
				return null;

			AProcNode owner=sock.OwningProcNode;

			InSocket newSocket=owner.InSockets[name];

			return FindWidget(panel,newSocket);
		}

		public static InSocket FindSiblingSocket(IWidget widget,string name)
		{
			AutoLayoutPanel panel=widget.OwningPanel;

			InSocket sock=widget.Target as InSocket;
			if(sock==null)
				return null;

			AProcNode owner=sock.OwningProcNode;
			return owner.InSockets[name];
		}

		/// <summary>
		/// Depth-first search that returns the first IWidget whose Target is the same socket
		/// reference.
		/// </summary>
		public static IWidget FindWidget(Control cont,InSocket socket)
		{
			IWidget w=cont as IWidget;
			if(w!=null && w.Target==socket)
			{
				return w;
			}

			foreach(Control c in cont.Controls)
			{
				w=FindWidget(c,socket);
				if(w!=null)
					return w;
			}

			return null;
		}

		/// <summary>
		/// Both sides of the link live in Control.Tag: the bool widget's Tag holds an ArrayList of
		/// target socket names, and each target widget's Tag holds its invert flag. TargetChanged
		/// is attached only on the first link, so several targets share one handler. Both widgets
		/// must already exist in panel.
		/// </summary>
		public static void LinkBoolValueToEnable(AProcNode node,AutoLayoutPanel panel,string boolSocketName,string targetSocketName,bool invertValue)
		{
			InSocket boolSocket=node.InSockets[boolSocketName];
			IWidget boolWidget= FindWidget(panel,boolSocket);

			ArrayList targetSockets=(ArrayList)boolWidget.Control.Tag;
			if(targetSockets==null)
			{
				targetSockets=new ArrayList();
				boolWidget.Control.Tag=targetSockets;
				boolWidget.TargetChanged+= new EventHandler(BoolChanged);
			}

			targetSockets.Add(targetSocketName);

			IWidget targetWidget=FindSiblingWidget(boolWidget,targetSocketName);		
			targetWidget.Control.Tag=invertValue;
			// Applies the current value right away, so the target is correct before any change
			// event fires.
			SetTargetEnabled(targetWidget,boolSocket,invertValue);
		}

		private static void SetTargetEnabled(IWidget targetWidget,InSocket boolSocket,bool invertValue)
		{
			// The socket value at the current time must be a bool. For example, a value of true
			// with invertValue true disables the target.
			bool val=(bool)boolSocket.GetValue(Core.TimeManager.CurrentTime);
			targetWidget.Control.Enabled=invertValue?!val:val;
		}

		/// <summary>
		/// When the bool widget's value changes, every linked target is evaluated again using its
		/// stored invert flag.
		/// </summary>
		private static void BoolChanged(object sender,EventArgs args)
		{
			IWidget w=(IWidget)sender;
			InSocket boolSocket=(InSocket)w.Target;

			ArrayList targetSockets=(ArrayList)w.Control.Tag;
			foreach(string targetSocket in targetSockets)
			{
				IWidget targetWidget=FindSiblingWidget(w,targetSocket);
				SetTargetEnabled(targetWidget,boolSocket,(bool)targetWidget.Control.Tag);
			}
		}

		/// <summary>
		/// Created when the type loads, unlike the handler tables, so menu-site calls work before
		/// any registration.
		/// </summary>
		static Hashtable msMenuSites=new Hashtable();
		internal static Hashtable CustomTabHandlers { get { return msCustomTabHandlers; } }
	}

	/// <summary>
	/// Row panel with a SocketButton on the right and the widget's control filling the rest. For a
	/// WidgetPanel only the button is added, because the constructor returns right after adding it.
	/// </summary>
	class SocketHolder : AutoLayoutPanel
	{
		SocketButton mSocketButton;

		public SocketHolder(IWidget widget,InSocket sock) : base(AutoLayoutPanelStyle.Row)
		{
			mSocketButton=new SocketButton(sock,widget);
			AddControlRightTop(mSocketButton,UIInfo.ColumnWidth(1)/2,UIInfo.RowHeight(1));

			Control c=widget==null?null:widget.Control;

			WidgetPanel p=c as WidgetPanel;
			if(p!=null)
			{
				return;
			}
			else
			{
				if(widget.DoubleWidth)
				{
					AutoLayoutPanel lp=c as AutoLayoutPanel;
					if (lp != null && lp.Style == AutoLayoutPanelStyle.Column) 
					{
						AddControlLeftRightTop(lp, lp.TotalGridHeight + UIInfo.RollupMargin);						
					}
					else
					{						
						AddControlLeftRightTop(c, UIInfo.RowHeight(1));
					}
				}
				else
				{
					AddControlLeftRightTop(c, UIInfo.RowHeight(1));
				}
			}
		}
	}

	/// <summary>
	/// Summary description for SocketButton.
	/// </summary>
	public class SocketButton : V12Control 
	{
		/// <summary>
		/// Triangle geometry in pixels: the width of the triangle, its margin from the right edge
		/// and its top and bottom inset.
		/// </summary>
		const int msMenuWidth=5;
		const int msMenuTextMargin=3;
		const int msMenuTopMargin=7;

		InSocket mSocket;
		IWidget mOwningWidget;
		public SocketButton(InSocket sock,IWidget owningWidget)
		{
			mSocket=sock;			
			Text="";
			mOwningWidget=owningWidget;
		}	

		protected override void OnPaint( PaintEventArgs pea )
		{
			base.OnPaint( pea );			
			DrawTriangle(pea);
		}

		private void DrawTriangle(PaintEventArgs pea)
		{			
			// Outlines a left-pointing triangle near the right edge. With Width 40 and Height 20
			// the points are (37,6), (37,13) and the apex (32,10), with the line closing back at
			// (37,6).
			int rightEdge=Width-msMenuWidth-msMenuTextMargin;
			int textEdge=Width-msMenuTextMargin;
			int topEdge=msMenuTopMargin-1;
			int bottomEdge=Height-msMenuTopMargin;
			int centerV=Height/2;

			Color dim=DimColor(ForeColor);
			Pen pen=new Pen(dim,1);
			Point[] pts=new Point[]{new Point(textEdge,topEdge),new Point(textEdge,bottomEdge),new Point(rightEdge, centerV),new Point(textEdge,topEdge)};

			pea.Graphics.DrawLines(pen,pts);
			pen.Dispose();
		}

		/// <summary>
		/// Scales R, G and B to 75% using integer division and keeps alpha; for example 255 becomes
		/// 191.
		/// </summary>
		private Color DimColor(Color col)
		{
			int dim=75;
			int full=100;
			return Color.FromArgb(col.A, col.R*dim/full, col.G*dim/full,col.B*dim/full);			
		}

		internal InSocket Socket { get { return mSocket; } }
	}
}
