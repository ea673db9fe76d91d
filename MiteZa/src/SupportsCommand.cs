/*
 * Starts array support placement. OnChanged makes a blocking ActionMenuItem the active tool, and
 * only when that succeeds highlights and activates this command. If the main form's active tool is
 * then an ArraySupportPlacer, it creates a new document and placer, routes Enter on the menu item
 * to the placer's RaiseSecondaryClick and attaches both. ResetPlacement, given to the menu item as
 * its callback, deactivates the command.
 */
using System;

using MiteZa.code;
using MiteZa.objects;

[  MenuItem( CommandCategory.Supports, @"With the array place command for supports you can quickly place " +
											   @"new or multiply existing supports. Select from the basic support types. You have " +
											   @"the option to choose to distribute the copies over a line, circle or crease of the part.", 0 )]
internal sealed class SupportsCommand : DocumentBase
{
	public SupportsCommand() : base( StringPool.GetString( 313600092 ) )
	{
		SetTag        ( StringPool.GetString( 313733441 ) );
		SetDescription( StringPool.GetString( 313733417 ) );
		SetItemType   ( typeof(LineDiagram)               );
		SetCategory   ( ResourceStrings.LocalizedString066() );
	}

	public override string GetToolName() => ResourceStrings.GetText128();

	public override string GetToolDescription() => ResourceStrings.GetText129();

	protected override void OnChanged( EventArgs args )
	{
		var frm = new ActionMenuItem( ResourceStrings.GetText128(), ResetPlacement, null );
		frm.SetIsBlocking( true );
		if( PrintSession.SetActiveTool( frm, false ) )
		{
			SetHighlighted( true );
			SetActive( true );

			if( AppBootstrap.GetMainForm().IsActiveToolType<ArraySupportPlacer>() )
			{
				var document = AppBootstrap.Dialogs2.CreateDocument( StringPool.GetString( 313600063 ), false );
				var placer   = new ArraySupportPlacer( document );
				frm.SetOnEnter( placer.RaiseSecondaryClick );
				Attach( placer, document );
			}
		}
	}

	public void ResetPlacement()
	{
		SetActive( false );
	}
}
