// [ProfileSetting] on the machine's properties is the same marker as [LocalizedKey] on the print
// profile's: it names the property as a template variable (the TemplateRenderer reads it).
global using ProfileSetting = LocalizedKeyAttribute;
