namespace MiteZa.fsettings;
/// <summary>
/// Access right of one group of profile settings, as stored in the machine's MRights* and the
/// profile's Rights* values: 1 shown and editable, 2 shown read-only, 3 hidden (a DLP group on an
/// SLA machine). 0 means not set yet and has no member.
/// </summary>
internal enum FRights
{
	FuldyVisible = 1,
	Readonly = 2,
	None = 3
}
