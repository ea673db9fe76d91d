/*
 * When triggered, opens a SelectItemsCommand as a non-overlay active tool and highlights the
 * Startup toolbar command, even if SetActiveTool returns false.
 */
using System;

internal sealed class StartupCommand : DocumentBase
{
	public StartupCommand() : base( StringPool.GetString( 313600362 ) )
	{
		SetExpanded( false );
	}

	public override string GetToolName() => ResourceStrings.ResourceString189();

	public override string GetToolDescription() => ResourceStrings.ResourceString189();

	protected override void OnChanged( EventArgs args )
	{
		base.OnChanged( args );

		var frm = new SelectItemsCommand( ResourceStrings.ResourceString188(), null, true );
		frm.SetIsOverlay( false );
		PrintSession.SetActiveTool( frm, false );
		ToolbarCommands.Startup.SetHighlighted( true );
	}
}
