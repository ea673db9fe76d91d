// The io2 settings classes write the settings groups, sections and property attributes under other
// names; these are the same types.
global using FGro = ItemContainer;
global using FSettingTypeLevelEnum = ItemContainer;
global using FPanel = SettingsFormat;
global using FFileTypeEnum = SettingsFormat;
global using FBoolOptionAttribute = NamedEntry;
global using FToggleInspectableAttribute = NamedEntry;
global using FBoolInspectableAttribute = FlaggedItem;
global using FStringAttribute = TitledJob;
global using FTextInspectableAttribute = TitledJob;
global using FEnumAttribute = TypedOptionSetting;
global using MFInspectableAttribute = TypedOptionSetting;
global using EnumDescriptionAttribute = LocalizedDescriptionAttribute;
