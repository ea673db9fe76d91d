/*
 * An SVG document is loaded and each top-level group of the matching name becomes a list of 2D
 * contours, keyed in a SortedDictionary by a z value read from one of the group's attributes, so
 * the layers come out in ascending z. Two element kinds are read: one gives a single contour from
 * a list of x,y pairs, and the other is cut into segments that each become a contour. Every point
 * widens a running min/max box and raises a point count, and both go into the GeometryLayer2 added
 * to the SvgFileDisplay. When meshContours is set, that layer is meshed, may be optimized, and is
 * wrapped in an StlModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

[MenuItemAttribute(".svg", CommandCategory.Open, @"
   (Standard vector graphics). .Svg is a ascii file format to store coordinates. It might be handy to view what you are exporting. Some machine require Svg files. This can be either all layers in 1 file or one file per layer. You can import 1 file at a time.
    ", 0)]

internal sealed class SvgImportJob : ImporterBase {
	private SvgFileDisplay svgModel;
	private bool meshContours;
	private float contourHeight;
	private bool keepSvgModel;
	/// <summary>
	/// The constructor always overwrites these initial values with its arguments.
	/// </summary>
	private bool optimizeMesh = true;
	private int optimizeTarget = 80;
	public SvgImportJob(CompletionCallback callback, ProgressCallback progress, string path, bool meshContours, float contourHeight, bool keepSvgModel, bool optimizeMesh, int optimizeTarget) : base(callback, progress, path) {
		SetSvgModel(new SvgFileDisplay(GetFileName()));
		this.meshContours = meshContours;
		this.contourHeight = contourHeight;
		this.keepSvgModel = keepSvgModel;
		this.optimizeMesh = optimizeMesh;
		this.optimizeTarget = optimizeTarget;
		allowScaleOnImport = false;
		autoPlaceSingle = false;
	}
	private SvgFileDisplay GetSvgModel() {
		return svgModel;
	}
	private void SetSvgModel(SvgFileDisplay model) {
		svgModel = model;
	}
	protected override void ExecuteCore() {
		ImportSvg(GetSourcePath());
	}
	private void ImportSvg(string path) {
		XElement root = XDocument.Load(path).Root;
		// Bounds start at opposite extremes so the first point sets both; with no points, min
		// stays at float.MaxValue and max at float.MinValue.
		Vector32 min = new Vector32(float.MaxValue);
		Vector32 max = new Vector32(float.MinValue);
		SortedDictionary<float, List<Vector2[]>> layers = new SortedDictionary<float, List<Vector2[]>>();
		int pointCount = 0;
		foreach (XElement group in root.Elements()) {
			if (!group.Name.LocalName.Equals(StringPool.GetString(313573327))) {
				continue;
			}
			List<Vector2[]> contours = new List<Vector2[]>();
			// z stays 0 when the attribute is absent or unparsable, since TryParse writes 0 on
			// failure; a later matching attribute overrides an earlier one.
			float z = 0f;
			foreach (XAttribute attribute in group.Attributes()) {
				if (attribute.Name.LocalName.Equals(StringPool.GetString(313611809))) {
					float.TryParse(attribute.Value, out z);
				}
			}
			foreach (XElement element in group.Elements()) {
				if (element.Name.LocalName.Equals(StringPool.GetString(313561297))) {
					XAttribute points = element.Attribute(StringPool.GetString(313573308));
					// An element without the attribute is skipped and adds no contour.
					if (points == null) {
						continue;
					}
					string[] pairs = points.Value.Split(new string[] { StringPool.GetString(313760837) }, StringSplitOptions.RemoveEmptyEntries);
					Vector2[] contour = new Vector2[pairs.Length];
					for (int i = 0; i < pairs.Length; i++) {
						// float.Parse throws on a malformed number, and a pair without a comma
						// fails at index 1, so one bad pair ends the whole import.
						float x = float.Parse(pairs[i].Split(new[] { ',' }, StringSplitOptions.None)[0]);
						float y = float.Parse(pairs[i].Split(new[] { ',' }, StringSplitOptions.None)[1]);
						Vector32 point = new Vector32(x, y, z);
						max = Vector32.ComponentMax(point, max);
						min = Vector32.ComponentMin(point, min);
						pointCount++;
						contour[i].VectorX = x;
						contour[i].VectorY = y;
					}
					contours.Add(contour.ToArray());
				} else if (element.Name.LocalName.Equals(StringPool.GetString(313568711))) {
					XAttribute data = element.Attribute(StringPool.GetString(313573297));
					if (data != null) {
						// Each segment between pooled separators becomes its own contour, so one
						// data attribute can yield several contours in this layer.
						foreach (string segment in data.Value.Split(new string[] { StringPool.GetString(313602090) }, StringSplitOptions.RemoveEmptyEntries)) {
							string[] segmentPairs = segment.Replace(StringPool.GetString(313573213), string.Empty).Replace(StringPool.GetString(313722211), string.Empty).Split(new string[] { StringPool.GetString(313760837) }, StringSplitOptions.RemoveEmptyEntries);
							Vector2[] contour = new Vector2[segmentPairs.Length];
							for (int i = 0; i < segmentPairs.Length; i++) {
								float x = float.Parse(segmentPairs[i].Split(new[] { ',' }, StringSplitOptions.None)[0]);
								float y = float.Parse(segmentPairs[i].Split(new[] { ',' }, StringSplitOptions.None)[1]);
								Vector32 point = new Vector32(x, y, z);
								max = Vector32.ComponentMax(point, max);
								min = Vector32.ComponentMin(point, min);
								pointCount++;
								contour[i].VectorX = x;
								contour[i].VectorY = y;
							}
							contours.Add(contour);
						}
					}
				}
			}
			// Groups that share a z merge into one layer; two groups at z=1.5 give one entry that
			// holds both contour lists.
			if (layers.ContainsKey(z)) {
				layers[z].AddRange(contours);
			} else {
				layers.Add(z, contours);
			}
		}

		// pointCount counts every parsed point across all groups, including those merged into a
		// shared z.
		GeometryLayer2 layer = new GeometryLayer2(pointCount);
		layer.SetLayers(layers);
		layer.SetBounds(new BoundingBox3(min, max));
		GetSvgModel().GetChildren().Add(layer);
		if (meshContours) {
			ContourMesher mesher = new ContourMesher(GetSvgModel().Name, layer, true, contourHeight, false);
			mesher.Build();
			FoldableMesh mesh = mesher.CreateMesh();
			if (optimizeMesh) {
				// The optimizer receives ShouldAbort, so it can check the job's stopped flag while
				// it works.
				MeshOptimizer optimizer = new MeshOptimizer(null, null, new List<StlModel>(), optimizeTarget, true);
				mesh = optimizer.OptimizeMesh(mesh, optimizeTarget, true, new Func<bool>(ShouldAbort));
			}

			// The mesh goes into a new StlModel named after the SVG display plus a pooled suffix.
			StlModel model = new StlModel(GetSvgModel().Name + StringPool.GetString(313601335));
			model.GetChildren().Add(mesh);
			importedParts.Add(model);
			// The SvgFileDisplay is imported along with the mesh only when keepSvgModel is set;
			// without meshing it is always imported alone.
			if (keepSvgModel) {
				importedParts.Add(GetSvgModel());
			}
		} else {
			importedParts.Add(GetSvgModel());
		}
	}
	private bool ShouldAbort() {
		return stopped;
	}
}

/// <summary>
/// This property bag describes one integer parameter: its current, default, limit, alarm limit and
/// step values, plus display text, unit and visibility flags; the setters store values with no
/// range checks.
/// </summary>
internal sealed class ParameterDescriptor16 {
	private string typeName;
	private int currentValue;
	private int defaultValue;
	private int maxValue;
	private int minValue;
	private int maxAlarmValue;
	private int minAlarmValue;
	private int stepValue;
	private string toolTip;
	private string showName;
	private string unitName;
	private bool isVisible;
	private bool isEnabled;
	public string Type {
		get {
			return typeName;
		}
		set {
			typeName = value;
		}
	}
	public int currentvalue {
		get {
			return currentValue;
		}
		set {
			currentValue = value;
		}
	}
	public int defaultvalue {
		get {
			return defaultValue;
		}
		set {
			defaultValue = value;
		}
	}
	public int maxvalue {
		get {
			return maxValue;
		}
		set {
			maxValue = value;
		}
	}
	public int minvalue {
		get {
			return minValue;
		}
		set {
			minValue = value;
		}
	}
	public int maxalarmvalue {
		get {
			return maxAlarmValue;
		}
		set {
			maxAlarmValue = value;
		}
	}
	public int minalarmvalue {
		get {
			return minAlarmValue;
		}
		set {
			minAlarmValue = value;
		}
	}
	public int stepvalue {
		get {
			return stepValue;
		}
		set {
			stepValue = value;
		}
	}
	public string tooltip {
		get {
			return toolTip;
		}
		set {
			toolTip = value;
		}
	}
	public string showname {
		get {
			return showName;
		}
		set {
			showName = value;
		}
	}
	public string Unit {
		get {
			return unitName;
		}
		set {
			unitName = value;
		}
	}
	public bool visible {
		get {
			return isVisible;
		}
		set {
			isVisible = value;
		}
	}
	public bool enable {
		get {
			return isEnabled;
		}
		set {
			isEnabled = value;
		}
	}
}
