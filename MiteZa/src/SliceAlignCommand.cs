using System;
using System.Linq;

using MiteZa.code;
using MiteZa.objects;
using SkiaSharp;

[  MenuItem( CommandCategory.Move, @"This command allows you to align a face vertically to the slice plane. " +
										 "Each slice plane is calculated at half the slice thickness. \r\n" +
										 @"Using this command moved the selected face to a location that is a whole " +
										 @"multiple of the slice thickness. This allows you to make flat bottom " +
										 @"or top surfaces 100% dimensionally accurate. If the face normal is " +
										 "pointing upwards (z+) the part is moved up. If the face normal\r\n" +
										 @" is pointing downards (z-) the part is moved down.", 0 )]
internal sealed class SliceAlignCommand : DocumentBase
{
	public SliceAlignCommand() : base( StringPool.GetString( 313643229 ) )
	{
		SetTag        ( StringPool.GetString( 313722250 ) );
		SetDescription( StringPool.GetString( 313736133 ) );
		DefaultHeight   = 1120                           ;
		SetItemType   ( typeof(TriangleSample)            );
		SetCategory   ( ResourceStrings.ResourceText325() );
	}

	public override string GetToolName() => ResourceStrings.GetText072();

	public override string GetToolDescription() => ResourceStrings.GetText073();

	protected override void OnChanged( EventArgs args )
	{
		base.OnChanged( args );

		var q = new ActionCommand( ResourceStrings.GetText074(),
								   ApplyAlignment             ,
								   CancelPlacement            ,
								   true                       );

		q.SetOnCommand( DrawPreview );
		if( PrintSession.SetActiveTool( q, false ) )
		{
			SetHighlighted( true );
			SetActive( true );
		}
	}

	/// <summary>
	/// Preview of the move: a line from each vertex of the picked face to where it will land, then
	/// the shifted triangle outlined in gray.
	/// </summary>
	public void DrawPreview( PathSegment data )
	{
		var f  = data.Owner;
		var fc = data.End;

		var p2plane = ComputeOffset( f, fc );

		float dell = 2.0f;
		AppBootstrap.GetMainForm().Viewport.DrawLine( f.VertexA, f.VertexA           + p2plane, PrintSession.GetAppSettings().NodeColor, dell );
		AppBootstrap.GetMainForm().Viewport.DrawLine( f.VertexB, f.VertexB           + p2plane, PrintSession.GetAppSettings().NodeColor, dell );
		AppBootstrap.GetMainForm().Viewport.DrawLine( f.VertexC, f.VertexC           + p2plane, PrintSession.GetAppSettings().NodeColor, dell );
		AppBootstrap.GetMainForm().Viewport.DrawLine( f.VertexA + p2plane, f.VertexB + p2plane, SKColors.Gray                          , dell );
		AppBootstrap.GetMainForm().Viewport.DrawLine( f.VertexC + p2plane, f.VertexB + p2plane, SKColors.Gray                          , dell );
		AppBootstrap.GetMainForm().Viewport.DrawLine( f.VertexC + p2plane, f.VertexA + p2plane, SKColors.Gray                          , dell );
	}

	public void CancelPlacement()
	{
		SetActive( false );
	}

	public void ApplyAlignment( SupportSegmentData data )
	{
		var stl = data.model;
		var fc  = data.endPoint;

		// Alignment only runs when the model is in its default mode.
		if( stl.GetMode() != default )
			return;

		AppBootstrap.GetMainForm()?.Viewport?.ClearTransient(false);
		var plane = ComputeOffset( stl.GetChildren().First<FoldableMesh>().BuildFace( data.index, stl.Id ),
								   fc );

		// A zero Z offset means the face already sits on a layer boundary, so nothing is moved and
		// the document state is not reapplied.
		if( plane.Z == 0f )
			return;

		// The orthographic flag is on only for the duration of the move and is reset right after
		// it.
		PrintSession.IsOrthographic = true;
		stl.ScaleChildren( plane );
		PrintSession.IsOrthographic = false;

		PrintSession.ApplyDocumentState( false );
	}

	/// <summary>
	/// Returns a pure Z offset. If fc points up (Z &gt; 0), the face's highest vertex is moved up
	/// to the next layer top above it. Otherwise its lowest vertex is moved down to the next layer
	/// bottom below it. A vertex already on a layer top or bottom gives zero. Example: layer tops
	/// at 0.1, 0.2 and 0.3 with the highest vertex at Z 0.15 give an offset of +0.05.
	/// </summary>
	public static Vector32 ComputeOffset( Triangle2 f, Vector32 fc )
	{
		Vector32 plane = f.VertexA;

		if( fc.Z > 0 )
		{
			if( f.VertexB.Z > plane.Z ) plane = f.VertexB;
			if( f.VertexC.Z > plane.Z ) plane = f.VertexC;
		}
		else
		{
			if( f.VertexB.Z < plane.Z ) plane = f.VertexB;
			if( f.VertexC.Z < plane.Z ) plane = f.VertexC;
		}

		var pl = PrintSession.GetSlicer().Items();

		float re = 0;
		bool fo = false;

		// A Z of exactly zero falls into the downward branch.
		if( fc.Z > 0 )
		{
			foreach( var al in pl )
			{
				if( al.GetEnd() >= plane.Z )
				{
					re = al.GetEnd() - plane.Z;
					fo        = true                 ;
					break;
				}
			}
			// When no layer top lies at or above the vertex, the target is the last layer's top plus
			// its thickness.
			if( !fo) re = pl.Last().GetEnd() + pl.Last().Thickness - plane.Z;
		}
		else
		{
			// Layers are scanned from the last one down, so the first bottom found at or below
			// the vertex is the closest one.
			for( var x = pl.Count - 1; x >= 0; --x )
			{
				var al = pl[x];
				if( al.GetStart() <= plane.Z )
				{
					re = al.GetStart() - plane.Z;
					fo = true;
					break;
				}
				if( !fo )
					re = -plane.Z;
			}
		}

		var pos = new Vector32( 0f, 0f, re );

		return pos;
	}

}
