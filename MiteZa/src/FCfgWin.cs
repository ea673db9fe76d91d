/*
 * Builds the configuration panel as a tree of settings pages and passes it to a controller that
 * brings the panel up to date. ConfigurationPage registers itself as a File menu entry, and any
 * change notification makes it rebuild the whole tree through LoadSettingsPages. That method stops
 * early unless the license check passes. Otherwise it nests groups of SettingsFormat values,
 * editors and panels under one root, adds a machine list beside the root, and runs a
 * CacheSyncController over both. DetailPage is a lighter document with a fixed category that
 * cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MiteZa.fservices;

/// <summary>
/// Registers the page in the File command category with a short description; the trailing argument
/// is passed through as is.
/// </summary>
[MenuItem("Configuration", CommandCategory.File, "Will open the configuration panel.", 0)]
internal sealed class ConfigurationPage : DocumentBase
{
	public ConfigurationPage()
		: base("Configuration")
	{
		SetTag("Configuration");
		SetDescription("Configuration");
		SetItemType(typeof(CircleIcon));
		// The shortcut is a single value made by OR-ing key flags, so all four keys (F1, A, Shift
		// and Control) belong to one combination.
		SetKey(KeyService.FKey.F1 | KeyService.FKey.A | KeyService.FKey.Shift | KeyService.FKey.Control);
		// Tool name, tool description and category all read the same resource text, so changing
		// that one entry renames all three at once.
		SetCategory(ResourceStrings.GetText298());
	}

	[SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.GetText298();
	}

	[SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.GetText298();
	}

	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
		// Rebuilds with no object or part id, so each change notification rebuilds the full tree
		// rather than moving to a specific page.
		LoadSettingsPages(null, null);
	}

	/// <summary>
	/// Builds the page list and hands it to the controller, passing object_ID and part_ID through
	/// unchanged. When the license check fails, it returns before anything is built, so the
	/// controller never runs.
	/// </summary>
	public void LoadSettingsPages(string object_ID, string part_ID)
	{
		if (!LicenseGate.IsLicenseValid())
		{
			return;
		}
		// Ends up with exactly two entries: the root group and the machine list.
		List<TreeItemBase> pages = new List<TreeItemBase>();
		// The root carries the general formats and its own icon type; every other group below is
		// attached as its child, in the order of the Add calls.
		ItemGroupNode root = new ItemGroupNode("root", ResourceStrings.LocalizedString063(), ItemContainer.General, new List<SettingsFormat>
		{
			SettingsFormat.InterfaceLanguage,
			SettingsFormat.Layout,
			SettingsFormat.Toolbar,
			SettingsFormat.StartUp,
			SettingsFormat.Units
		}, typeof(CircleIcon));
		root.GetChildren().Add(new ItemGroupNode("objectManipulator", ResourceStrings.GetString159(), ItemContainer.Interaction, new List<SettingsFormat>
		{
			SettingsFormat.ObjectManipulator,
			SettingsFormat.RightClickMenu,
			SettingsFormat.LastCommand,
			SettingsFormat.Mouse3D
		}));
		root.GetChildren().Add(new ItemGroupNode("performance", ResourceStrings.GetString154(), ItemContainer.Interaction, new List<SettingsFormat>
		{
			SettingsFormat.Performance,
			SettingsFormat.SliceTrackBar,
			SettingsFormat.Navigator
		}));
		// The toolbar and workflow editors are added as children directly, not wrapped in an
		// ItemGroupNode.
		root.GetChildren().Add(new ToolbarEditor());
		root.GetChildren().Add(new WorkflowEditor());
		ItemGroupNode buildPlatform = new ItemGroupNode("buildplatform", ResourceStrings.GetText103(), ItemContainer.Platform, new List<SettingsFormat>
		{
			SettingsFormat.BuildPlatform,
			SettingsFormat.Creases
		});
		buildPlatform.GetChildren().Add(new ItemGroupNode("warnings", ResourceStrings.GetString055(), ItemContainer.Platform, new List<SettingsFormat>
		{
			SettingsFormat.Tooltips
		}));
		buildPlatform.GetChildren().Add(new ItemGroupNode("coloring", ResourceStrings.GetText290(), ItemContainer.Platform, new List<SettingsFormat>
		{
			SettingsFormat.Colors,
			SettingsFormat.PartColor
		}));
		buildPlatform.GetChildren().Add(new ItemGroupNode("plateCheck", ResourceStrings.GetString185(), ItemContainer.Platform, new List<SettingsFormat>
		{
			SettingsFormat.PlatformWarnings,
			SettingsFormat.Intersections
		}, typeof(TriangleShape)));
		// Built step by step because two entries depend on runtime support checks. For example, if
		// collision detection is supported but printability is not, the list holds seven formats
		// ending with Collisions.
		List<SettingsFormat> flaggingItems = new List<SettingsFormat>();
		flaggingItems.Add(SettingsFormat.Cups);
		flaggingItems.Add(SettingsFormat.Overhang);
		flaggingItems.Add(SettingsFormat.BottomLayer);
		flaggingItems.Add(SettingsFormat.Islands);
		flaggingItems.Add(SettingsFormat.LargeCrossSection);
		flaggingItems.Add(SettingsFormat.ShallowParts);
		// flagging is the same list object as flaggingItems, not a copy, so the conditional Adds
		// below change the list the node receives.
		List<SettingsFormat> flagging = flaggingItems;
		if (ToolbarCommands.CollisionDetection.IsSupported())
		{
			flagging.Add(SettingsFormat.Collisions);
		}

		if (ToolbarCommands.Printability.IsSupported())
		{
			flagging.Add(SettingsFormat.Printability);
		}

		buildPlatform.GetChildren().Add(new ItemGroupNode("flaggingEval", ResourceStrings.ResourceString313727792(), ItemContainer.Platform, flagging, typeof(AxisTickPainter)));
		// Attached to the root only after its four subgroups are in place; its position among the
		// root's children comes from this call's order.
		root.GetChildren().Add(buildPlatform);
		ItemGroupNode importOptions = new ItemGroupNode("importOptions", ResourceStrings.LocalizedString173(), ItemContainer.Import, new List<SettingsFormat>
		{
			SettingsFormat.ImportOptions
		}, typeof(PolylineAxesCanvas));
		// Import and export both use the keys slc, cli, svg and ply; the parent group and
		// container tell them apart, so the same key appears twice in the tree.
		importOptions.GetChildren().Add(new ItemGroupNode("slc", "SLC", ItemContainer.Import, new List<SettingsFormat>
		{
			SettingsFormat.Slc
		}));
		importOptions.GetChildren().Add(new ItemGroupNode("cli", "CLI", ItemContainer.Import, new List<SettingsFormat>
		{
			SettingsFormat.Cli
		}));
		importOptions.GetChildren().Add(new ItemGroupNode("svg", "SVG", ItemContainer.Import, new List<SettingsFormat>
		{
			SettingsFormat.Svg
		}));
		importOptions.GetChildren().Add(new ItemGroupNode("ply", "PLY", ItemContainer.Import, new List<SettingsFormat>
		{
			SettingsFormat.Ply
		}));
		importOptions.GetChildren().Add(new ItemGroupNode("materialiseMagicsThinSupports", ResourceStrings.ResourceText104(), ItemContainer.Import, new List<SettingsFormat>
		{
			SettingsFormat.MaterialiseMagicsThinSupports
		}));
		root.GetChildren().Add(importOptions);
		// The export group itself holds an empty format list, so only its per-format children
		// carry settings.
		ItemGroupNode exportOptions = new ItemGroupNode("exportOptions", ResourceStrings.ResourceString259(), ItemContainer.Export, new List<SettingsFormat>(), typeof(ArrowIcon));
		exportOptions.GetChildren().Add(new ItemGroupNode("stl", "STL", ItemContainer.Export, new List<SettingsFormat>
		{
			SettingsFormat.Stl
		}));
		exportOptions.GetChildren().Add(new ItemGroupNode("slc", "SLC", ItemContainer.Export, new List<SettingsFormat>
		{
			SettingsFormat.Slc
		}));
		exportOptions.GetChildren().Add(new ItemGroupNode("cli", "CLI", ItemContainer.Export, new List<SettingsFormat>
		{
			SettingsFormat.Cli
		}));
		exportOptions.GetChildren().Add(new ItemGroupNode("svg", "SVG", ItemContainer.Export, new List<SettingsFormat>
		{
			SettingsFormat.Svg
		}));
		exportOptions.GetChildren().Add(new ItemGroupNode("ply", "PLY", ItemContainer.Export, new List<SettingsFormat>
		{
			SettingsFormat.Ply
		}));
		root.GetChildren().Add(exportOptions);
		root.GetChildren().Add(new ItemGroupNode("supporting", ResourceStrings.LocalizedString2662(), ItemContainer.Supports, new List<SettingsFormat>
		{
			SettingsFormat.Supporting
		}, typeof(CrossFrameSketch)));
		// The sprue section appears only when the session reports the Sprues feature. It holds
		// eight panels, each wrapping one sprue settings object from the app settings.
		if (AppBootstrap.GetAppSession().HasFeature(FeatureKind.Sprues))
		{
			DashedSymbol sprues = new DashedSymbol();
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueSingleSettings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueMultiSettings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueMulti2Settings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueBarSettings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueReservoirInternalSettings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueStarInternalSettings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueRingSettings));
			sprues.GetChildren().Add(new AttachedObjectPanel(PrintSession.GetAppSettings().SprueLongSettings));
			root.GetChildren().Add(sprues);
		}

		root.GetChildren().Add(new ItemGroupNode("slicing", ResourceStrings.LocalizedString1652(), ItemContainer.Slicing, new List<SettingsFormat>
		{
			SettingsFormat.CPUSlicing,
			SettingsFormat.SliceClipping,
			SettingsFormat.SliceSetup,
			SettingsFormat.CurveClipping
		}, typeof(ConcentricRingScene)));
		root.GetChildren().Add(new ItemGroupNode("graphicsAcceleration", ResourceStrings.LocalizedString084(), ItemContainer.Graphics, new List<SettingsFormat>
		{
			SettingsFormat.Graphics
		}));
		root.GetChildren().Add(new ItemGroupNode("backupAutoSave", ResourceStrings.GetText159(), ItemContainer.Backup, new List<SettingsFormat>
		{
			SettingsFormat.SettingsBackup,
			SettingsFormat.AutoSave
		}));
		// The system info panel is the root's last child.
		root.GetChildren().Add(new SystemInfoPanel());
		pages.Add(root);
		MachineListView item = new MachineListView();
		pages.Add(item);
		using CacheSyncController controller = new CacheSyncController(AppBootstrap.ResourceProvider.CreateEntry("primary_settings/user/misc/settingsmanagerpasswords/filter_language", true), pages, object_ID, part_ID);
		controller.Update();
	}
}
/// <summary>
/// A document created from a path whose category comes from a resource text and which cannot be
/// deleted.
/// </summary>
internal class DetailPage : DocumentBase
{
	public DetailPage(string path)
		: base(path)
	{
		SetCategory(ResourceStrings.ResourceText019());
		SetDeletable(false);
	}

	[SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.ResourceText021();
	}

	[SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceText023();
	}

	/// <summary>
	/// Only forwards to the base, so unlike ConfigurationPage it rebuilds nothing on change.
	/// </summary>
	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
	}
}
