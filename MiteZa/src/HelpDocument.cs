/*
 * Builds an HTML help page for the application and opens it, either as a whole or at a named
 * anchor. A change event either launches the file named by UiTheme.GetLicenseText or calls
 * GenerateAndOpen, which deletes any earlier help file, regenerates it and hands it to the shell.
 * Generation first fills commandAttributes by reflection, then builds a tree of MenuItem sections
 * that each receive that list, and renders every section into two StringBuilders. Those builders
 * fill placeholders in htmlTemplate before the result is written to the app data folder. The
 * builders and the menu list live only for one generation run and are reset at its end.
 */
using MiteZa;
internal sealed class HelpDocument : DocumentBase
{
	/// <summary>
	/// Receives the navigation tree markup from every top-level MenuItem; it is null outside
	/// GenerateHelpFile.
	/// </summary>
	private System.Text.StringBuilder navigationBuilder;
	/// <summary>
	/// Receives the section body markup from every top-level MenuItem; it is null outside
	/// GenerateHelpFile.
	/// </summary>
	private System.Text.StringBuilder contentBuilder;
	private System.Collections.Generic.List<MenuItem> menuItems;
	/// <summary>
	/// Filled by CollectMenuAttributes and passed to every MenuItem built during a run;
	/// GenerateHelpFile replaces it with a fresh list at the end so the next run does not append
	/// the same attributes again.
	/// </summary>
	private System.Collections.Generic.List<MenuItemAttribute> commandAttributes = new System.Collections.Generic.List<MenuItemAttribute>();
	/// <summary>
	/// Page skeleton whose placeholders GenerateHelpFile replaces with navigation, content,
	/// category, preview text and icon markup.
	/// </summary>
	private string htmlTemplate = StringPool.GetString(313651094);
	public HelpDocument()
		: base(StringPool.GetString(313782000))
	{
		SetTag(StringPool.GetString(313752060));
		SetDescription(StringPool.GetString(313752060));
		// Registers the combined F1 and Control flags as this command's key.
		SetKey(MiteZa.fservices.KeyService.FKey.F1 | MiteZa.fservices.KeyService.FKey.Control);
		SetItemType(typeof(SupportGlyphIcon));
		SetCategory(ResourceStrings.LocalizedString102());
		// The help command cannot be deleted.
		SetDeletable(false);
	}
	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString103();
	}
	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString103();
	}
	/// <summary>
	/// Public entry point for opening the help at a given anchor; a null or empty anchor opens the
	/// page without one.
	/// </summary>
	public void OpenPage(string anchor)
	{
		GenerateAndOpen(anchor);
	}
	protected override void OnChanged(System.EventArgs e)
	{
		base.OnChanged(e);
		// A non-empty string from UiTheme.GetLicenseText is launched as a file directly, and no
		// help page is generated in that case.
		if (!string.IsNullOrEmpty(UiTheme.GetLicenseText()))
		{
			FileLauncher.LaunchFile(UiTheme.GetLicenseText(), null);
		}
		else
		{
			GenerateAndOpen(null);
		}
	}
	/// <summary>
	/// Because any existing file is deleted first, the help page is rebuilt on every call and
	/// reflects the current commands and shortcuts. A failure during delete or generation is
	/// reported through the logger and stops the method before anything is launched.
	/// </summary>
	private void GenerateAndOpen(string anchor)
	{
		try
		{
			if (System.IO.File.Exists(GetHelpFilePath()))
			{
				System.IO.File.Delete(GetHelpFilePath());
			}
			// After a successful delete this check is always true, so generation runs every time
			// the file existed or not.
			if (!System.IO.File.Exists(GetHelpFilePath()))
			{
				GenerateHelpFile();
			}
		}
		catch (global::System.Exception ex)
		{
			AppBootstrap.GetLogger().ShowMessage(StringPool.GetString(313648604) + ex.Message);
			return;
		}
		// Covers the case where generation finished without throwing but no file exists at the
		// expected path; the message includes that path.
		if (!System.IO.File.Exists(GetHelpFilePath()))
		{
			AppBootstrap.GetLogger().ShowMessage(ResourceStrings.LocalizedString106() + StringPool.GetString(313760837) + GetHelpFilePath());
		}
		else
		{
			if (string.IsNullOrEmpty(anchor))
			{
				FileLauncher.LaunchFile(GetHelpFilePath(), null);
				return;
			}
			// The anchor is URI-escaped before being appended, for example "a b" becomes "a%20b".
			// Backslashes in the whole string are then turned into forward slashes so the Windows
			// path can be read as a URI path.
			string arguments = StringPool.GetString(313648569) + (GetHelpFilePath() + StringPool.GetString(313648552) + System.Uri.EscapeDataString(anchor)).Replace('\\', '/');
			try
			{
				System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
				// Shell execution lets the named program be resolved by the operating system
				// instead of by a full path.
				processStartInfo.UseShellExecute = true;
				processStartInfo.FileName = StringPool.GetString(313648542);
				processStartInfo.Arguments = arguments;
				System.Diagnostics.Process.Start(processStartInfo);
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// If the program cannot be started, the file is opened through the default handler
				// without the anchor.
				FileLauncher.LaunchFile(GetHelpFilePath(), null);
			}
		}
	}
	private string GetHelpFilePath()
	{
		// The file name is appended directly to the app data folder string; this code adds no
		// separator of its own.
		return AppBootstrap.GetAppDataFolder() + StringPool.GetString(313648527);
	}
	/// <summary>
	/// Order matters here: CollectMenuAttributes must run before any MenuItem is constructed,
	/// because each one receives commandAttributes. Each Add*Entries call uses Enumerable.Last on
	/// menuItems, so it must come directly after the section it fills is added. The last argument
	/// of each MenuItem is its depth: 0 for top-level sections, 1 for their children, 2 under
	/// Machines and 3 under print profiles.
	/// </summary>
	private void GenerateHelpFile()
	{
		navigationBuilder = new System.Text.StringBuilder();
		contentBuilder = new System.Text.StringBuilder();
		menuItems = new System.Collections.Generic.List<MenuItem>();
		CollectMenuAttributes();
		menuItems.Add(new MenuItem(StringPool.GetString(313648767), CommandCategory.Layout, 0, commandAttributes));
		AddLayoutEntries(System.Linq.Enumerable.Last(menuItems));
		menuItems.Add(new MenuItem(StringPool.GetString(313648742), CommandCategory.Navigation, 0, commandAttributes));
		AddNavigationEntries(System.Linq.Enumerable.Last(menuItems));
		menuItems.Add(new MenuItem(StringPool.GetString(313648721), CommandCategory.Shortcuts, 0, commandAttributes));
		AddShortcutEntries(System.Linq.Enumerable.Last(menuItems));
		menuItems.Add(new MenuItem(StringPool.GetString(313648694), CommandCategory.File, 0, commandAttributes));
		AddFileEntries(System.Linq.Enumerable.Last(menuItems));
		// Open and Save become children of the File section that was just added.
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313648678), CommandCategory.Open, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313648654), CommandCategory.Save, 1, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648886), CommandCategory.Edit, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648870), CommandCategory.View, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648854), CommandCategory.Move, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648838), CommandCategory.Supports, 0, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313648821), CommandCategory.SupportGenerationBasic, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313648786), CommandCategory.SupportGenerationAdvanced, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313649006), CommandCategory.SupportEditing, 1, commandAttributes));
		// The inner Last picks the Supports section, and the outer Last picks its newest child,
		// SupportEditing, which receives the entries.
		AddSupportEditingEntries(System.Linq.Enumerable.Last(System.Linq.Enumerable.Last(menuItems).SubItems()));
		menuItems.Add(new MenuItem(StringPool.GetString(313648986), CommandCategory.Mesh, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648970), CommandCategory.Slice, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648955), CommandCategory.Job, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313648938), CommandCategory.Help, 0, commandAttributes));
		menuItems.Add(new MenuItem(StringPool.GetString(313737592), CommandCategory.Configuration, 0, commandAttributes));
		// Configuration gets its own entries before its child sections are attached.
		AddConfigurationEntries(System.Linq.Enumerable.Last(menuItems));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313752965), CommandCategory.General, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313643708), CommandCategory.Viewport, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313713716), CommandCategory.ToolBelt, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313734894), CommandCategory.Appearance, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313718879), CommandCategory.PrintChecks, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313710764), CommandCategory.Slicing, 1, commandAttributes));
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(new MenuItem(StringPool.GetString(313751628), CommandCategory.Graphics, 1, commandAttributes));
		// Machines is kept in a local because it receives several children after it has been
		// attached.
		MenuItem machinesItem = new MenuItem(StringPool.GetString(313760790), CommandCategory.Machines, 1, commandAttributes);
		System.Linq.Enumerable.Last(menuItems).SubItems().Add(machinesItem);
		machinesItem.SubItems().Add(new MenuItem(StringPool.GetString(313648922), CommandCategory.MachineBuildPlatform, 2, commandAttributes));
		machinesItem.SubItems().Add(new MenuItem(StringPool.GetString(313648903), CommandCategory.MachineSupportProfiles, 2, commandAttributes));
		MenuItem printProfilesItem = new MenuItem(StringPool.GetString(313649134), CommandCategory.MachinePrintProfiles, 2, commandAttributes);
		machinesItem.SubItems().Add(printProfilesItem);
		// Runs before the depth-3 children are added; it inserts at index 0 of Entries, so its
		// entry comes first among that item's entries.
		AddPrintProfileEntries(printProfilesItem);
		printProfilesItem.SubItems().Add(new MenuItem(StringPool.GetString(313649115), CommandCategory.MachinePrintProfilesAdaptiveLayerHeight, 3, commandAttributes));
		printProfilesItem.SubItems().Add(new MenuItem(StringPool.GetString(313649080), CommandCategory.MachinePrintProfilesDLP, 3, commandAttributes));
		printProfilesItem.SubItems().Add(new MenuItem(StringPool.GetString(313649063), CommandCategory.MachinePrintProfilesSLA, 3, commandAttributes));
		printProfilesItem.SubItems().Add(new MenuItem(StringPool.GetString(313649042), CommandCategory.MachinePrintProfilePreProcessing, 3, commandAttributes));
		printProfilesItem.SubItems().Add(new MenuItem(StringPool.GetString(313647224), CommandCategory.MachinePrintProfilesPostProcessing, 3, commandAttributes));
		machinesItem.SubItems().Add(new MenuItem(StringPool.GetString(313647196), CommandCategory.MachineCalibration, 2, commandAttributes));
		machinesItem.SubItems().Add(new MenuItem(StringPool.GetString(313647170), CommandCategory.MachineSliceSetup, 2, commandAttributes));
		machinesItem.SubItems().Add(new MenuItem(StringPool.GetString(313647152), CommandCategory.MachineWorkflow, 2, commandAttributes));
		// Only the first top-level section, Layout, starts expanded in the navigation tree.
		menuItems[0].SetIsExpanded(true);
		foreach (MenuItem item in menuItems)
		{
			// Each top-level item writes into both builders, so navigation and content follow the
			// order in which sections were added above.
			item.AppendTree(navigationBuilder);
			item.AppendSummary(contentBuilder);
		}
		string text = htmlTemplate.Replace(StringPool.GetString(313647139), navigationBuilder.ToString());
		text = text.Replace(StringPool.GetString(313647120), contentBuilder.ToString());
		// Puts the Layout category name into the page, matching the section that starts expanded.
		text = text.Replace(StringPool.GetString(313647356), CommandCategory.Layout.ToString());
		text = text.Replace(StringPool.GetString(313647339), UiTheme.GetPreviewText());
		string iconHtml = string.Empty;
		using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
		{
			// The icon is encoded as PNG at quality 100, and its bytes are embedded as Base64
			// inside the icon markup so the page needs no separate image file.
			SkiaSharp.SKData sKData = UiTheme.GetIconBitmap().Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
			sKData.SaveTo(memoryStream);
			string base64 = System.Convert.ToBase64String(memoryStream.ToArray());
			iconHtml = StringPool.GetString(313722179) + base64 + StringPool.GetString(313647319);
		}
		text = text.Replace(StringPool.GetString(313647264), iconHtml);
		// WriteAllText creates the file or overwrites it.
		System.IO.File.WriteAllText(GetHelpFilePath(), text);
		// Releasing the builders and starting new lists keeps state from one run out of the next;
		// CollectMenuAttributes appends to commandAttributes, so without the reset a second run
		// would list every attribute twice.
		navigationBuilder = null;
		contentBuilder = null;
		menuItems = new System.Collections.Generic.List<MenuItem>();
		commandAttributes = new System.Collections.Generic.List<MenuItemAttribute>();
	}
	/// <summary>
	/// Scans every type in the assembly returned by GetCallingAssembly. Only the first
	/// MenuItemAttribute on a type or property is used.
	/// </summary>
	private void CollectMenuAttributes()
	{
		System.Reflection.Assembly callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
		// Registered command instances, used to match attributed DocumentBase types to a live
		// object.
		System.Collections.Generic.List<DocumentBase> commands = ToolbarCommands.GetAllCommands();
		System.Type[] types = callingAssembly.GetTypes();
		foreach (System.Type type in types)
		{
			object[] customAttributes = type.GetCustomAttributes(typeof(MenuItemAttribute), inherit: false);
			if (customAttributes != null && customAttributes.Length != 0)
			{
				MenuItemAttribute item = customAttributes[0] as MenuItemAttribute;
				// A DocumentBase subclass is listed only if a registered command of exactly that
				// type exists and is Printable; types with no matching command are skipped
				// entirely.
				if (type.IsSubclassOf(typeof(DocumentBase)))
				{
					// The match uses exact type equality, so a command of a derived type does not
					// match its base type's attribute.
					DocumentBase command = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(commands, c => c.GetType().Equals(type)));
					if (command != null && command.Printable())
					{
						// A 16-pixel thumbnail replaces the attribute icon only when one is
						// produced; otherwise the attribute keeps its own icon.
						SkiaSharp.SKBitmap sKBitmap = command.CreateThumbnail(16);
						if (sKBitmap != null)
						{
							item.Icon = sKBitmap;
						}
						// The shared attribute object is changed in place: its label becomes the
						// command's tool name.
						item.Label = command.GetToolName();
						if (command.Key() != 0)
						{
							// When the command has a key, the attribute's Category is overwritten
							// with the key's display string; a zero key leaves Category unchanged.
							item.Category = KeyExtensions.ToDisplayString(command.Key());
						}
						commandAttributes.Add(item);
					}
				}
				else
				{
					// Attributed types that are not DocumentBase subclasses are added unchanged.
					commandAttributes.Add(item);
				}
			}
			// For these settings types, attributes on public properties are collected as well.
			// This happens in addition to any type-level attribute handled above.
			if (type.Equals(typeof(MiteZa.fsettings.SupportProfile)))
			{
				System.Reflection.PropertyInfo[] properties = typeof(MiteZa.fsettings.SupportProfile).GetProperties();
				foreach (System.Reflection.PropertyInfo propertyInfo in properties)
				{
					object[] customAttributes2 = propertyInfo.GetCustomAttributes(typeof(MenuItemAttribute), inherit: false);
					if (customAttributes2 != null && customAttributes2.Length != 0)
					{
						MenuItemAttribute item2 = customAttributes2[0] as MenuItemAttribute;
						commandAttributes.Add(item2);
					}
				}
			}
			if (type.Equals(typeof(MiteZa.code.FSettings)))
			{
				System.Reflection.PropertyInfo[] properties2 = typeof(MiteZa.code.FSettings).GetProperties();
				foreach (System.Reflection.PropertyInfo propertyInfo2 in properties2)
				{
					object[] customAttributes3 = propertyInfo2.GetCustomAttributes(typeof(MenuItemAttribute), inherit: false);
					if (customAttributes3 != null && customAttributes3.Length != 0)
					{
						MenuItemAttribute item3 = customAttributes3[0] as MenuItemAttribute;
						commandAttributes.Add(item3);
					}
				}
			}
			if (type.Equals(typeof(MiteZa.fsettings.Machine)))
			{
				System.Reflection.PropertyInfo[] properties3 = typeof(MiteZa.fsettings.Machine).GetProperties();
				foreach (System.Reflection.PropertyInfo propertyInfo3 in properties3)
				{
					object[] customAttributes4 = propertyInfo3.GetCustomAttributes(typeof(MenuItemAttribute), inherit: false);
					if (customAttributes4 != null && customAttributes4.Length != 0)
					{
						MenuItemAttribute item4 = customAttributes4[0] as MenuItemAttribute;
						commandAttributes.Add(item4);
					}
				}
			}
			if (type.Equals(typeof(MiteZa.fsettings.PrintProfile)))
			{
				System.Reflection.PropertyInfo[] properties4 = typeof(MiteZa.fsettings.PrintProfile).GetProperties();
				foreach (System.Reflection.PropertyInfo propertyInfo4 in properties4)
				{
					object[] customAttributes5 = propertyInfo4.GetCustomAttributes(typeof(MenuItemAttribute), inherit: false);
					if (customAttributes5 != null && customAttributes5.Length != 0)
					{
						MenuItemAttribute item5 = customAttributes5[0] as MenuItemAttribute;
						commandAttributes.Add(item5);
					}
				}
			}
		}
	}
	private void AddLayoutEntries(MenuItem menuItem)
	{
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313647252), StringPool.GetString(313647474)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313647806), StringPool.GetString(313647792)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313715672), StringPool.GetString(313648087)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313654459), StringPool.GetString(313654439)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313654793), StringPool.GetString(313655031)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313653611), StringPool.GetString(313653595)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313653676), StringPool.GetString(313653654)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313653894), StringPool.GetString(313654136)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313652605), StringPool.GetString(313652589)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313652950), StringPool.GetString(313652926)));
	}
	private void AddNavigationEntries(MenuItem menuItem)
	{
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313653071), StringPool.GetString(313653059)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313651266), StringPool.GetString(313651241)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313651510), StringPool.GetString(313651482)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313651924), StringPool.GetString(313651901)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313652217), StringPool.GetString(313652200)));
	}
	/// <summary>
	/// Starts with one fixed entry and then adds one entry per toolbar group, in the order returned
	/// by GetToolbarGroups.
	/// </summary>
	private void AddShortcutEntries(MenuItem menuItem)
	{
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313752965), StringPool.GetString(313592984)));
		foreach (ToolbarDefinition toolbar in ToolbarCommands.GetToolbarGroups())
		{
			AddShortcutGroup(menuItem, toolbar.GetSubItems(), toolbar.GetTitle());
		}
	}
	/// <summary>
	/// Builds one text block from a prefix, one line per command that has a key, and a closing
	/// string. For example, a group of three commands where only one has a key yields a single line
	/// made of the key display string, a separator, the tool name and a newline. If no command in
	/// the group has a key, no entry is added.
	/// </summary>
	private void AddShortcutGroup(MenuItem menuItem, System.Collections.Generic.List<DocumentBase> commands, string title)
	{
		string text = StringPool.GetString(313593259);
		bool flag = false;
		foreach (DocumentBase item in commands)
		{
			// A key of 0 means no shortcut, so that command is left out of the list.
			if (item.Key() != 0)
			{
				text = text + KeyExtensions.ToDisplayString(item.Key()) + StringPool.GetString(313593247) + item.GetToolName() + System.Environment.NewLine;
				flag = true;
			}
		}
		text += StringPool.GetString(313593234);
		if (flag)
		{
			menuItem.Entries().Add(new ImageEntry2(title, text));
		}
	}
	private void AddFileEntries(MenuItem menuItem)
	{
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313593223), StringPool.GetString(313593436)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313593702), StringPool.GetString(313593676)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313592179), StringPool.GetString(313592125)));
	}
	private void AddSupportEditingEntries(MenuItem menuItem)
	{
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313592570), StringPool.GetString(313592544)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313590843), StringPool.GetString(313590819)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313591076), StringPool.GetString(313591057)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313591524), StringPool.GetString(313591491)));
	}
	private void AddConfigurationEntries(MenuItem menuItem)
	{
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313737592), StringPool.GetString(313591561)));
		menuItem.Entries().Add(new ImageEntry2(StringPool.GetString(313589824), StringPool.GetString(313589776)));
	}
	private void AddPrintProfileEntries(MenuItem menuItem)
	{
		// Uses Insert at index 0 rather than Add, so this entry always comes before any entries
		// already present.
		menuItem.Entries().Insert(0, new ImageEntry2(StringPool.GetString(313752965), StringPool.GetString(313590367)));
	}
}
