/*
 * Chooses which supports array brace placement uses: new and existing, new only, existing only, or
 * None, with values 0 to 3.
 */
namespace MiteZa.fsettings;
internal enum ArrayPlaceBraceStrategy
{
	[LocalizedDescription("NewAndExistingSupports", null, null)]
	NewAndExistingSupports,
	[LocalizedDescription("NewSupports", null, null)]
	NewSupports,
	[LocalizedDescription("ExistingSupports", null, null)]
	ExistingSupports,
	[LocalizedDescription("None", null, null)]
	None
}
