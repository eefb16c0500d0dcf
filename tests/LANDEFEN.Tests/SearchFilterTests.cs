/*
 * Checks style and block search filters from end to end: the search dialogs opened from the
 * palettes, found items that follow changes to the styles, the filters that a saved and reloaded
 * document brings back, and how the manager treats equal or same-named filters. Test styles are
 * made by duplicating the document's default style into the document style collection. Tests end
 * by removing what they added, either the filters, styles and stored dialog choices one by one or
 * by resetting the scene, so the shared document starts the next test without them. The filter
 * manager is looked up anew from the active document on each use.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ContentManagement;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class SearchFilterTests
	{
		/// <summary>
		/// The fixture is taken but not kept; the tests reach the program through the static Core
		/// and App.
		/// </summary>
		public SearchFilterTests(ProgramFixture program)
		{
		}

		static IAppearanceStyle NewStyle(string name)
		{
			Document document = Core.ActiveUIContext.Document;
			// The copy goes into the document style collection, where the style filters search and
			// from which RemoveStyle takes it again.
			IAppearanceStyle style = StyleManager.GetDefaultStyle(document).DuplicateStyle(document, AppearanceStyleCollectionIDs.DocumentStyles);
			style.Name = name;
			return style;
		}

		static void RemoveStyle(IAppearanceStyle style)
		{
			StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles).Remove(style);
		}

		static SearchFilterManager Manager
		{
			// Read again on every access, so after a load or reset it is the manager of whatever
			// document is active at that moment.
			get { return SearchFilterManager.GetStyleSearchFilterManager(Core.ActiveUIContext.Document); }
		}

		/// <summary>Forgets the check box choices the style search dialog stored on OK.</summary>
		static void ForgetDialogChoices()
		{
			// The dialog stores its choices under this non-public nested type, which is reached by
			// reflection.
			Type dialog = typeof(StyleSearchFilterDialog).GetNestedType("StyleSearchFilterDialogImp", System.Reflection.BindingFlags.NonPublic);
			Core.DefaultsManager.RemoveDefault("KeepNewFilterInPalette", dialog);
			Core.DefaultsManager.RemoveDefault("IncludeBlockStyles", dialog);
		}

		static string[] Found(StyleSearchFilter filter)
		{
			// Names come in the order that filter.Data gives them.
			return filter.Data.Select(d => ((IAppearanceStyle)d).Name).ToArray();
		}

		[Fact]
		public void SearchDialogMakesAFilterThePaletteShowsAndKeepsCurrent()
		{
			SelectionTests.Run(StyleSearchPalette.ActionID);
			Control palette = App.GetPalette(StyleSearchPalette.ActionID);
			IAppearanceStyle thick = NewStyle("Thick");
			ColorDialogTests.WithDialogs(() => TextPropertyTests.Find<Button>(palette).PerformClick(), delegate
			{
				// The dialog opened by the palette's button is the newest modal form that is open.
				Form dialog = Application.OpenForms.Cast<Form>().Last(f => f.Modal);
				// Lower-case "thi" finds both "Thick" and "Thistle" below, so the name match
				// ignores case.
				TextPropertyTests.Find<TextBox>(dialog).Text = "thi";
				// Keeping the filter in the palette makes it lasting, which the check on
				// TemporaryFilter confirms.
				ColorDialogTests.Field<CheckBox>(dialog, "mKeepInPaletteCheckBox").Checked = true;
				ColorDialogTests.Field<Button>(dialog, "mOKButton").PerformClick();
			});
			// Single fails unless the dialog added exactly one filter.
			StyleSearchFilter filter = (StyleSearchFilter)Manager.Single();
			Assert.Equal("Name contains thi", filter.Name);
			Assert.False(filter.TemporaryFilter);
			Assert.Same(filter, TextPropertyTests.Find<ComboBox>(palette).SelectedItem);
			ListBox results = TextPropertyTests.Find<ListBox>(palette);
			Assert.Equal(new object[] { "Thick" }, results.Items.Cast<object>());

			// The results follow the styles as they change: a new "Thistle" joins them, renaming
			// "Thick" to "Bold" drops that style, and removing "Thistle" leaves the list empty.
			IAppearanceStyle thistle = NewStyle("Thistle");
			thick.Name = "Bold";
			Assert.Equal(new object[] { "Thistle" }, results.Items.Cast<object>());
			RemoveStyle(thistle);
			Assert.Empty(results.Items);

			// Cleanup runs in this order: filter, style, stored dialog choices, then the palette
			// action once more.
			Manager.Remove(filter);
			RemoveStyle(thick);
			ForgetDialogChoices();
			SelectionTests.Run(StyleSearchPalette.ActionID);
		}

		[Fact]
		public void AStyleNameSearchTakesTheWildcardsOfTheNameMatch()
		{
			IAppearanceStyle thick = NewStyle("Thick");
			// The ? stands for one character, so "th?ck" matches "Thick" and not "Default".
			StyleSearchFilter filter = new StyleSearchFilter(new StyleNamePredicate("th?ck"), "Wildcard");
			Manager.Add(filter);
			Assert.Equal(new[] { "Thick" }, Found(filter));
			Manager.Remove(filter);
			RemoveStyle(thick);
		}

		[Fact]
		public void OnlyLastingFiltersAreSavedAndAReadDocumentRefillsThem()
		{
			IAppearanceStyle thick = NewStyle("Thick");
			StyleSearchFilter lasting = new StyleSearchFilter(new StyleNamePredicate("thi"), "Lasting");
			StyleSearchFilter temporary = new StyleSearchFilter(new StyleNamePredicate("def"), "Temporary");
			temporary.TemporaryFilter = true;
			Manager.Add(lasting);
			Manager.Add(temporary);
			Assert.Equal(new[] { "Thick" }, Found(lasting));
			// "def" finds only the document's default style, named "Default".
			Assert.Equal(new[] { "Default" }, Found(temporary));

			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			// Saving and loading the same file rebuilds the document's filters from what was
			// saved.
			Core.Scene.Document.SaveSceneFile(file);
			Core.Scene.Document.LoadSceneFile(file);
			// Only the lasting filter comes back, and it finds "Thick" again in the loaded styles.
			StyleSearchFilter read = (StyleSearchFilter)Manager.Single();
			Assert.Equal("Lasting", read.Name);
			Assert.Equal(new[] { "Thick" }, Found(read));
			// The reset also serves as cleanup: the last two checks show that it drops the filters
			// and the added style.
			Core.Scene.Reset();
			File.Delete(file);
			Assert.Equal(0, Manager.Count);
			Assert.DoesNotContain("Thick", StyleManager.FindCollection(Core.ActiveUIContext.Document, AppearanceStyleCollectionIDs.DocumentStyles).Cast<IAppearanceStyle>().Select(s => s.Name));
		}

		[Fact]
		public void TheBlocksPalettesSearchKeepsAFilterOfCombinedWordsWhosePageListsWhatItFindsAndNoWordMakesNone()
		{
			using (new KeptDocument())
			{
				// The sample drawing lies beside the test binaries and holds the blocks "Window"
				// and "Door" that the checks name.
				FileIO.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartExperience", "Sample2.irf"));
				SelectionTests.Run(BlocksPalette.ActionID);
				BlocksPalette palette = (BlocksPalette)App.GetPalette(BlocksPalette.ActionID);
				// The first pass types a space, which holds no word and makes no filter, or Single
				// below would fail. The second pass types two words that "Any" joins into "do or
				// wi".
				foreach (string words in new[] { " ", "do wi" })
				{
					Run(() => UserInput.Find<CommonToolBarButton>(palette, b => b.Text == "Search...").PerformClick(), On<SmartForm>(dialog =>
					{
						UserInput.Find<TextBox>(dialog).Text = words;
						Pick(UserInput.Find<ComboBox>(dialog), "Any");
						ColorDialogTests.Field<CheckBox>(dialog, "mKeepInPaletteCheckBox").Checked = true;
						ColorDialogTests.Field<Button>(dialog, "mOKButton").PerformClick();
					}));
				}
				BlockSearchFilter filter = (BlockSearchFilter)SearchFilterManager.GetBlockSearchFilterManager(Core.ActiveUIContext.Document).Single();
				Assert.Equal("Name contains do or wi", filter.Name);
				// The palette's list selects the entry for the new filter.
				Assert.Same(filter, ((BlocksContentUI)UserInput.Find<ListBox>(palette).SelectedItem).Filter);
				Assert.Equal(new[] { "Window", "Door" }, UserInput.Find<CommonListView>(palette).Items.Select(i => i.ItemName));

				string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
				Core.Scene.Document.SaveSceneFile(file);
				// After the reload, the filter saved in the file finds the same two blocks again.
				Core.Scene.Document.LoadSceneFile(file);
				File.Delete(file);
				filter = (BlockSearchFilter)SearchFilterManager.GetBlockSearchFilterManager(Core.ActiveUIContext.Document).Single();
				Assert.Equal(new[] { "Window", "Door" }, filter.Data.Select(d => d.Name));
				SelectionTests.Run(BlocksPalette.ActionID);
				// Removes the keep-in-palette choice that the block dialog stored on OK.
				Core.DefaultsManager.RemoveDefault("KeepNewFilterInPalette", typeof(BlockSearchFilterDialog).GetNestedType("BlockSearchFilterDialogImp", System.Reflection.BindingFlags.NonPublic));
			}
		}

		[Fact]
		public void OKWithNoWordKeepsTheBlockSearchDialogOpenForTheWords()
		{
			SelectionTests.Run(BlocksPalette.ActionID);
			BlocksPalette palette = (BlocksPalette)App.GetPalette(BlocksPalette.ActionID);
			Run(() => UserInput.Find<CommonToolBarButton>(palette, b => b.Text == "Search...").PerformClick(),
				On<SmartForm>(dialog => ColorDialogTests.Field<Button>(dialog, "mOKButton").PerformClick()),
				On<SmartForm>(dialog =>
				{
					UserInput.Find<TextBox>(dialog).Text = "do";
					ColorDialogTests.Field<Button>(dialog, "mOKButton").PerformClick();
				}));
			SearchFilterManager manager = SearchFilterManager.GetBlockSearchFilterManager(Core.ActiveUIContext.Document);
			Assert.Equal("Name contains do", manager.Single().Name);
			manager.Remove(manager.Single());
			SelectionTests.Run(BlocksPalette.ActionID);
		}

		[Fact]
		public void AnEqualFilterIsLeftOutAndTheDialogReplacesOneOfTheSameName()
		{
			Manager.Add(new StyleSearchFilter(new StyleNamePredicate("a"), "Name contains a"));
			// Same predicate under another name: the manager leaves this equal filter out, so only
			// one is kept.
			Manager.Add(new StyleSearchFilter(new StyleNamePredicate("a"), "Another name"));
			Assert.Equal(1, Manager.Count);
			// The dialog runs twice with the same word. Its generated name, "Name contains a",
			// matches the name of the filter already held, so each OK replaces that filter rather
			// than adding one.
			for (int i = 0; i < 2; i++)
			{
				ColorDialogTests.WithDialogs(delegate { using (StyleSearchFilterDialog d = new StyleSearchFilterDialog()) d.ShowDialog(); }, delegate
				{
					Form dialog = Application.OpenForms.Cast<Form>().Last(f => f.Modal);
					TextPropertyTests.Find<TextBox>(dialog).Text = "a";
					ColorDialogTests.Field<CheckBox>(dialog, "mIncludeBlockStyleCheckBox").Checked = true;
					ColorDialogTests.Field<Button>(dialog, "mOKButton").PerformClick();
				});
			}
			StyleSearchFilter replacing = (StyleSearchFilter)Manager.Single();
			Assert.True(replacing.IncludeBlockStyles);
			// The keep-in-palette box was not checked, so the replacing filter is temporary.
			Assert.True(replacing.TemporaryFilter);
			Manager.Remove(replacing);
			ForgetDialogChoices();
		}
	}
}
