/*
 * Lets the user rename each visible model in turn and applies every accepted rename together.
 * OnChanged shows a LabelDialog per model, prefilled with its current name, and rejects with an
 * error an empty name or one already held by another model. It collects the rest as LabeledModel
 * entries, holding old and new name, in one CompositeNode that the active document executes once.
 * A ToggleOptions message is then published whether or not anything was renamed.
 */
using System;
using System.Linq;

using MiteZa.objects;

internal sealed class NamedPartCommand : DocumentBase
{
	public NamedPartCommand() : base( StringPool.GetString( 313597546 ) )
	{
		SetTag        ( StringPool.GetString( 313748663 ) );
		SetDescription( StringPool.GetString( 313748640 ) );
		SetItemType   ( typeof(CurveSampleView)           );
		SetCategory   ( ResourceStrings.ResourceString185() );
		DefaultHeight   = 1300                           ;
		SetDraggable  ( false                             );
	}

	public override string GetToolName() => ResourceStrings.ResourceString195();

	public override string GetToolDescription() => ResourceStrings.ResourceString196();

	protected override void OnChanged( EventArgs args )
	{
		base.OnChanged( args );

		var group = new CompositeNode();
		foreach( var part in PrintSession.GetVisibleModels() )
		{
			var frm = new LabelDialog( ResourceStrings.ResourceString313696502(), part.Name );
			frm.Update();
			// An unchecked dialog skips only this model, and the loop moves on to the next one.
			if( !frm.GetChecked() )
				continue;

			var partName = frm.GetLabel();
			if( string.IsNullOrEmpty( partName ) )
			{
				AppBootstrap.GetLogger().ShowError( ResourceStrings.ResourceString224() );
			}
			else if( PrintSession.Models.Any( x => x.Name.Equals( partName ) && !ReferenceEquals( x, part ) ) )
			{
				AppBootstrap.GetLogger().ShowError( ResourceStrings.ResourceText202() );
			}
			else
			{
				group.Add( new LabeledModel( part, part.Name, partName ) );
			}
		}

		// Nothing is executed when every dialog was skipped or rejected.
		if( group.HasChildren() )
			PrintSession.ActiveDocument.Execute( group, false );

		MessageBus.GetInstance().Publish( new ToggleOptions( true, true, false, true, false, true ) );
	}
}
