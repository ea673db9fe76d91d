/*
 * Holds a settings record and a GPU-backed triangle mesh that stores flat-shaded positions and
 * per-vertex normals. Builders produce triangle positions, either quads at a fixed height or a
 * fan-shaped solid around the up axis. ComputeNormals derives one normal per triangle, and
 * SetGeometry optionally pushes triangles outward and expands the normals to one per vertex.
 * ResetState uploads both arrays into a vertex array object, which RenderFrame and RenderAt then
 * draw under different shader setups. The static line helpers stretch the canvas's shared mesh
 * between two points.
 */
using System;
using System.Collections.Generic;

	/// <summary>
	/// Property bag for one setting: a value type, a display name, a tooltip, integer current and
	/// default values, visibility and enabled flags, and display and value lists. No member checks
	/// any value.
	/// </summary>
	internal sealed class SettingItem6
    {
        private string _type;
        private int _currentvalue;
        private int _defaultvalue;
        private string _tooltip;
        private string _showname;
        private bool _visible;
        private bool _enable;
        private List<object> _showlist;
        private List<object> _valuelist;

        public string ValueType
        {
            get { return _type; }
            set { _type = value; }
        }
        public int currentvalue
        {
            get { return _currentvalue; }
            set { _currentvalue = value; }
        }
        public int defaultvalue { get { return _defaultvalue; } set {  _defaultvalue = value; } }

        public string tooltip { 
            get { return _tooltip; }
            set { _tooltip = value; } 
        }
        public string showname
        {
            get { return _showname; }
            set { _showname = value; }
        }
        public bool visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        public bool enable { get {  return  _enable; } 
            set { _enable = value; } 
        }


        public List<object> showlist { 
            get { return _showlist; } 
            set { _showlist = value; } }

        public List<object> valuelist { 
            get { return _valuelist;} set { _valuelist = value; } }


    }

    internal sealed class BufferedMesh : RenderItem
	{


		/// <summary>
		/// The distance each triangle is pushed along its normal in SetGeometry; zero or a negative
		/// value leaves positions unchanged.
		/// </summary>
		float grooveHeight;
		/// <summary>
		/// Triangle positions, three per triangle, with matching per-vertex normals below; both
		/// stay null until SetGeometry runs.
		/// </summary>
		Vector32[] strokeBane;
		Vector32[] strokerNormal;
		public BufferedMesh(float d, string name) : base(name, 3) {
			grooveHeight = d;
		}
		
		public override void ResetState()
		{
			// Nothing is uploaded until SetGeometry has supplied both arrays, and each later call
			// generates a new vertex array and two new buffers.
			if (strokeBane == null || strokerNormal == null) return;
			AppBootstrap.GetDeviceService().GlGenVertexArrays(1, out LayoutHandle);
			AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
			BoundsHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
			RotationHandle = AppBootstrap.GetDeviceService().GlGenBuffer();
			AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, BoundsHandle);
			// Positions go to attribute 0 as three tightly packed floats.
			AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(strokeBane.Length * Vector32.SizeInBytes), strokeBane, BufferUsageHint.StaticDraw);
			AppBootstrap.GetDeviceService().GlVertexAttribPointer(0,3,VertexAttribPointerType.Float,false,Vector32.SizeInBytes,0);
			AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(0);
			
			AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, RotationHandle);
			AppBootstrap.GetDeviceService().GlBufferData<Vector32>(BufferTarget.ArrayBuffer, new IntPtr(strokerNormal.Length * Vector32.SizeInBytes), strokerNormal, BufferUsageHint.StaticDraw);
			// Normals go to attribute 1 with the normalized flag set to true.
			AppBootstrap.GetDeviceService().GlVertexAttribPointer(1,3,VertexAttribPointerType.Float,true,Vector32.SizeInBytes,0);
			AppBootstrap.GetDeviceService().GlEnableVertexAttribArray(1);
			
			// Unbind buffers and VAO.
			AppBootstrap.GetDeviceService().GlBindVertexArray(0);
			AppBootstrap.GetDeviceService().GlBindBuffer(BufferTarget.ArrayBuffer, 0);
		}

		/// <summary>
		/// Left empty because uploads happen in ResetState.
		/// </summary>
		protected override void UpdateBuffers()
		{
		}

		public void RenderFrame()
		{
			// Draws nothing when TryUpdate fails; otherwise it draws ItemCount vertices, one
			// triangle for every three.
			if (!TryUpdate()) return;
			AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
			AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
			AppBootstrap.GetDeviceService().GlBindVertexArray(0);
		}

		public override void Reset()
		{
			// Sets the preview program with this item's Mode in shaded overlay, draws, then resets
			// the program.
			ServiceLocator.GetPreviewManager().UpdateSelection(Mode, OverlayMode.Shaded, this);
			RenderFrame();
			ServiceLocator.GetPreviewManager().ResetProgram();
		}

		public void RenderAt(Matrix42 transform, ColorValue color)
		{
			if (!TryUpdate()) return;
			// Loads the transform and colour into the slicer program, with three false flags,
			// before drawing, and resets that program afterwards.
			ServiceLocator.GetSlicerManager().ApplyOptions(transform, color, false, false, false);
			AppBootstrap.GetDeviceService().GlBindVertexArray(LayoutHandle);
			AppBootstrap.GetDeviceService().GlDrawArrays(PrimitiveType.Triangles, 0, ItemCount);
			AppBootstrap.GetDeviceService().GlBindVertexArray(0);
			ServiceLocator.GetSlicerManager().ResetProgram();
		}

        public void ComputeNormals(Vector32[] newBane)
		{
			// Makes one normal per triangle; integer division drops a trailing one or two
			// vertices, which get no normal.
			Vector32[] newnormal = new Vector32[newBane.Length / 3];
			
			for(int i =0 ;i<newnormal.Length;i++)
			{
				Vector32 v1 = newBane[i*3];
				Vector32 v2 = newBane[i*3+1];
				Vector32 v3 = newBane[i*3+2];
				// Both edges start at the first vertex, so the normal's direction follows the
				// winding order.
				Vector32 moveTo2 = Vector32.CalculateNormals(v2 - v1, v3 - v1);
				newnormal[i] = moveTo2;
			}
			SetGeometry(newBane, newnormal);
		}
		public void BuildFromSegments(List<QuadNode> nodes, float rate)
		{
			Vector32[] newBane = new Vector32[nodes.Count*6];
			int index = 0;
			foreach(QuadNode item in nodes)
			{
				// Each quad becomes two triangles that share the Min to Max diagonal, all at Z
				// equal to rate: (Min, MaxX MinY, Max) and (Max, MinX MaxY, Min). Three quads give
				// 18 vertices.
				newBane[index*6] = new Vector32(item.Min.VectorX, item.Min.VectorY, rate);
				newBane[index*6+1] = new Vector32(item.Max.VectorX, item.Min.VectorY, rate);
				newBane[index*6+2] = new Vector32(item.Max.VectorX, item.Max.VectorY, rate);
				newBane[index*6+3] = new Vector32(item.Max.VectorX, item.Max.VectorY, rate);
				newBane[index*6+4] = new Vector32(item.Min.VectorX, item.Max.VectorY, rate);
				newBane[index*6+5] = new Vector32(item.Min.VectorX, item.Min.VectorY, rate);
				index++;
			}
			ComputeNormals(newBane);
		}
		
		public void SetGeometry(Vector32[] newBane, Vector32[] newnormal)
		{
			// Moves all three vertices of each triangle along its face normal times grooveHeight,
			// writing into the caller's array; with grooveHeight 0.5 and normal (0,0,1), a vertex
			// at Z 2 moves to 2.5.
			if(grooveHeight>0)
			{
				for(int i = 0;i<newnormal.Length;i++)
				{
					for(int j = 0;j<3;j++)
					newBane[i*3+j] = newBane[i*3+j] + newnormal[i] * grooveHeight;
				}
			}
			// Per-face normals are repeated three times so that each vertex has one; 4 triangles
			// give 12 vertices and 4 normals, which expand to 12.
			if(newnormal.Length != newBane.Length)
			{
				Vector32[] temp = new Vector32[newBane.Length];
				for(int i=0;i<newnormal.Length;i++)
				{
					temp[3*i] = newnormal[i];
					temp[3*i+1] = newnormal[i];
					temp[3*i+2] = newnormal[i];
				}
				newnormal = temp;
			}
			strokerNormal = newnormal;
			strokeBane = newBane;
			// ItemCount is the vertex count drawn by RenderFrame and RenderAt.
			ItemCount = newBane.Length;

		}
		
		public void BuildCylinder(int number)
		{
			// Rotation by one segment angle about the up axis; a number of 4 gives quarter turns
			// and 24 vertices.
			Matrix42 m = Matrix42.AngleAxis(Vector32.Up, (float)(Math.PI*2/number));
			Vector32 one = Vector32.UnitX;
			Vector32 two = Vector32.Transform(one, m);
			Vector32 center = Vector32.Zero;
			Vector32 top = Vector32.Up;
			Vector32[] newBane = new Vector32[number*6];
			for(int i = 0;i<number;i++)
			{
				// Each segment starts where the previous one ended, so the rim closes after number
				// steps.
				if(i>0)
				{
					one = two;
					two = Vector32.Transform(one, m);
				}
				// Each segment has two triangles: one from the rim edge to the top point, and one
				// from the rim edge to the centre, wound as (one, center, two).
				newBane[i*6] = new Vector32(one.VectorX + center.VectorX, one.VectorY + center.VectorY, one.Z + center.Z);
				newBane[i*6+1] = new Vector32(two.VectorX + center.VectorX, two.VectorY + center.VectorY, two.Z + center.Z);
				newBane[i*6+2] = new Vector32(top);
				newBane[i*6+3] = new Vector32(one.VectorX + center.VectorX, one.VectorY + center.VectorY, one.Z + center.Z);
				newBane[i*6+4] = new Vector32(center);
				newBane[i*6+5] = new Vector32(two.VectorX + center.VectorX, two.VectorY + center.VectorY, two.Z + center.Z);
			}
			
			ComputeNormals(newBane);
		}

		public static void DrawLine(Vector32 start, Vector32 end, ColorValue color, float rate)
		{
			Vector32 direction = end - start;
			// The width is half of the length times rate; from (0,0,0) to (0,0,10) with rate 0.1,
			// this gives a 0.5 by 0.5 by 10 scale.
			float width = direction.Length() * rate * 0.5f;
			// The unit mesh is scaled, turned so that its up axis lies along the segment, and
			// moved to start.
			Matrix42 m = Matrix42.Scale(width, width, direction.Length()) * Matrix42.RotateBetween(Vector32.Up, direction.Normalized(), Vector32.Zero) * Matrix42.Translate(start);
			ServiceLocator.GetSlicerManager().ApplyOptions(m, color, false, false, false);
			// Draws the canvas's shared BufferedMesh rather than any instance, so that mesh must
			// already hold uploaded geometry.
			AppBootstrap.GetMainForm().Canvas.cylinder.RenderFrame();
			ServiceLocator.GetSlicerManager().ResetProgram();
		}

		public static void DrawLineRaw(Vector32 start, Vector32 end, uint color, float rate)
		{
			Vector32 direction = end - start;
			float width = direction.Length() * rate * 0.5f;
			Matrix42 m = Matrix42.Scale(width, width, direction.Length()) * Matrix42.RotateBetween(Vector32.Up, direction.Normalized(), Vector32.Zero) * Matrix42.Translate(start);
			// Uses the same placement as DrawLine, but the colour goes to the preview program as a
			// packed uint.
			ServiceLocator.GetPreviewManager().UpdateSelection(m, OverlayMode.Shaded, color, false);
			AppBootstrap.GetMainForm().Canvas.cylinder.RenderFrame();
			ServiceLocator.GetPreviewManager().ResetProgram();
		}


	}
