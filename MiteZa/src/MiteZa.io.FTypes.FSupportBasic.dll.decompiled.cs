/*
 * Builds and persists support structures for a model and provides helpers for meshes, UI commands
 * and rendering. SupportBody saves and loads only its base data plus a property count. Its static
 * BuildSupportGeometry places one support beam from a tip point down to a foot at the model base,
 * queues the new nodes in an ItemBuffer, and may add braces to other supports. PatchTessellator
 * splits a four-cornered patch into triangles using bilinear interpolation. PropertyCopier copies
 * values between objects by property name. The menu commands set up their tool, view mode or
 * settings panel when triggered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SkiaSharp;

/// <summary>
/// Supports round-trip through WriteProperties and ReadProperties, and both methods read
/// TypeRegistry.SkipBaseData, so the stream layout stays the same in both directions.
/// </summary>
[FileType(MiteZa.io.FTypes.FSupportBasic)]
internal sealed class SupportBody : AttachedLine, IPersistable
{
	/// <summary>
	/// Zero is passed to TypeRegistry.ApplyDepth as this type's own count; WriteProperties writes
	/// nothing besides the base data and that call.
	/// </summary>
	public short PropertyCount => 0;

	/// <summary>
	/// Because this is declared new rather than override, a call through a reference typed as the
	/// base class runs the base method instead.
	/// </summary>
	public new void WriteProperties(DataWriter writer)
	{
		if (!TypeRegistry.SkipBaseData)
		{
			base.WriteProperties(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}

	/// <summary>
	/// Reads in the same order WriteProperties writes: gated base data first, then LoadDepth.
	/// </summary>
	public new void ReadProperties(ISettingsReader reader)
	{
		if (!TypeRegistry.SkipBaseData)
		{
			base.ReadProperties(reader);
		}
		TypeRegistry.LoadDepth(reader);
	}

	public SupportBody CloneSupport()
	{
		return (SupportBody)CreateClone();
	}

	/// <summary>
	/// The copy gets the result of GetSettings().Clone() rather than the original's settings
	/// object.
	/// </summary>
	protected override Part CreateClone()
	{
		SupportBody obj = (SupportBody)base.CreateClone();
		obj.SetSettings(GetSettings().Clone());
		return obj;
	}

	/// <summary>
	/// Returns without queuing anything if the attach target is missing or is neither a node nor a
	/// beam, if it is a node that already has a Supports beam, if it is a Supports or
	/// BeamSupportTheBrace beam, or if the tip ends up too low. tipPosition is updated in place.
	/// </summary>
	public static void BuildSupportGeometry(ref Vector32 tipPosition, ref Vector32 direction, Guid? attachTo, MiteZa.objects.FSupportBasicSettings settings, MiteZa.objects.StlModel stl, ItemBuffer buffer, bool replaceExisting, MiteZa.fsettings.ArrayPlaceBraceStrategy? braceStrategy)
	{
		BeamNode topNode = null;
		Beam excludedBeam = null;
		StructureModel structure = stl.FindAttachedByKey(AttachmentKind.Structure);
		if (!attachTo.HasValue)
		{
			// A free-standing tip is moved by TipContactDepth along Vector32.Up; for example, a
			// depth of 0.5 moves it 0.5 units.
			tipPosition += settings.TipContactDepth * Vector32.Up;
		}
		else
		{
			if (structure == null)
			{
				return;
			}
			BaseElement element = structure.FindByGuid(attachTo.Value);
			BeamNode existingNode = element as BeamNode;
			if (existingNode != null)
			{
				// A node that already carries a Supports beam never gets a second one.
				foreach (Beam connected in existingNode.Connections)
				{
					if (connected.EndType == BeamKind.Supports)
					{
						return;
					}
				}
				topNode = existingNode;
				tipPosition = topNode.Position;
			}
			else
			{
				Beam targetBeam = element as Beam;
				if (targetBeam == null)
				{
					return;
				}
				if (targetBeam.EndType == BeamKind.Supports || targetBeam.EndType == BeamKind.BeamSupportTheBrace)
				{
					return;
				}
				// The beam is split at the tip, and the new node becomes the top. excludedBeam
				// remembers the split beam so bracing can leave it out.
				topNode = targetBeam.SplitAt(ref tipPosition, buffer);
				tipPosition = topNode.Position;
				excludedBeam = targetBeam;
			}
		}
		// The foot sits directly below the tip, centred half a foot height above the base; for
		// example, FootHeight 2 and base height 0 give foot Z = 1.
		Vector32 footPosition = new Vector32(tipPosition.X, tipPosition.Y, settings.FootHeight / 2f + stl.GetBaseHeight());
		// Rejects tips whose lower edge is within 0.01 of zero; for example, DiameterTop 0.8 with
		// tip Z 0.4 gives 0.0, so the method returns.
		if (tipPosition.Z - settings.DiameterTop / 2f < 0.01f)
		{
			return;
		}
		if (topNode == null)
		{
			topNode = new BeamNode(NodeKind.Joint, ref tipPosition, settings.DiameterTop);
		}
		BeamNode footNode = new BeamNode(ShapeKind.Cylinder, NodeKind.Radius, ref footPosition, settings.DiameterFootBottom, settings.DiameterFootTop, settings.FootHeight);
		Beam supportBeam = new Beam(SupportGeometryMapping.ToSupportShape(settings.Type), BeamKind.Supports, topNode, footNode, settings.TipBeamDiameter, settings.DiameterBottom);
		// With replaceExisting set after a split, earlier queued beams and brace groups in the
		// buffer are discarded before this support is added.
		if (replaceExisting && excludedBeam != null)
		{
			buffer.pendingNodes.Clear();
			buffer.pendingGroups.Clear();
		}
		// An attached top node came from the structure or from SplitAt, so only a free-standing
		// top node is queued as a new joint.
		if (!attachTo.HasValue)
		{
			buffer.pendingJoints.Add(topNode);
		}
		buffer.pendingJoints.Add(footNode);
		buffer.pendingNodes.Add(supportBeam);
		// An explicit brace strategy takes precedence over settings.Brace.
		if (braceStrategy.HasValue)
		{
			List<Beam> braceTargets = new List<Beam>();
			MiteZa.fsettings.ArrayPlaceBraceStrategy strategy = braceStrategy.GetValueOrDefault();
			if (strategy == MiteZa.fsettings.ArrayPlaceBraceStrategy.NewSupports || strategy == MiteZa.fsettings.ArrayPlaceBraceStrategy.NewAndExistingSupports)
			{
				// The pending Supports beams include supportBeam itself, which was queued just
				// above.
				braceTargets.AddRange(buffer.pendingNodes.Where(beam => beam.EndType == BeamKind.Supports));
			}
			if (strategy == MiteZa.fsettings.ArrayPlaceBraceStrategy.ExistingSupports || strategy == MiteZa.fsettings.ArrayPlaceBraceStrategy.NewAndExistingSupports)
			{
				StructureModel existingStructure = stl.FindAttachedByKey(AttachmentKind.Structure);
				if (existingStructure != null && existingStructure.GetBeams().Count > 0)
				{
					// The beam split at the tip is left out of the brace targets unless
					// replaceExisting is set.
					if (!replaceExisting && excludedBeam != null)
					{
						braceTargets.AddRange(existingStructure.GetBeams().Where(beam => !ReferenceEquals(beam, excludedBeam)));
					}
					else
					{
						braceTargets.AddRange(existingStructure.GetBeams());
					}
				}
			}
			if (braceTargets.Count > 0)
			{
				ConnectorBuilder.ConnectNode(supportBeam, braceTargets, buffer.pendingGroups, null, null, null, null, null, null, null);
			}
		}
		else if (settings.Brace)
		{
			List<Beam> list = buffer.pendingNodes.Where(beam => beam.EndType == BeamKind.Supports).ToList();
			StructureModel existingStructure = stl.FindAttachedByKey(AttachmentKind.Structure);
			if (existingStructure != null && existingStructure.GetBeams().Count > 0)
			{
				if (!replaceExisting && excludedBeam != null)
				{
					list.AddRange(existingStructure.GetBeams().Where(beam => !ReferenceEquals(beam, excludedBeam)));
				}
				else
				{
					list.AddRange(existingStructure.GetBeams());
				}
			}
			ConnectorBuilder.ConnectNode(supportBeam, list, buffer.pendingGroups, null, null, null, null, null, null, null);
		}
	}
}
/// <summary>
/// Holds a quad as four indices into a vertex array. TessellateQuad stamps FirstTag and Color on
/// every triangle it emits.
/// </summary>
internal sealed class PatchTessellator
{
	public int FirstTag = -1;

	public int SecondTag = -1;

	public int ThirdTag = -1;

	public int FourthTag = -1;

	public int FifthTag = -1;

	public int SixthTag = -1;

	public Vector32 Corner0;

	public Vector32 Corner1;

	public Vector32 Corner2;

	public SKColor Color;

	public int IndexA;

	public int IndexB;

	public int IndexC;

	public int IndexD;

	/// <summary>
	/// maxSegmentLength must be positive for the segment counts to make sense. Each grid cell adds
	/// two triangles to output.
	/// </summary>
	public void TessellateQuad(Vector32[] vertices, Triangle[] faces, ref int faceIndex, ref int vertexIndex, float maxSegmentLength, List<Triangle2> output)
	{
		Vector32 p0 = vertices[IndexA];
		Vector32 p1 = vertices[IndexB];
		Vector32 p2 = vertices[IndexC];
		Vector32 p3 = vertices[IndexD];
		Vector32 edgeA = p1 - p0;
		Vector32 edgeB = p3 - p2;
		// Counts come from the longer of the two opposite edges; for example, lengths 2.5 and 1.8
		// with a maximum of 1 give 2 + 1 = 3 segments and a step of 1/3.
		int uSegments = (int)((float)Math.Sqrt(Math.Max(edgeA.LengthSquared(), edgeB.LengthSquared())) / maxSegmentLength) + 1;
		Vector32 edgeC = p2 - p1;
		Vector32 edgeD = p0 - p3;
		int vSegments = (int)((float)Math.Sqrt(Math.Max(edgeC.LengthSquared(), edgeD.LengthSquared())) / maxSegmentLength) + 1;
		float uStep = 1f / uSegments;
		float vStep = 1f / vSegments;
		// The 0.9999 bound absorbs float drift. After three additions of 1/3, u can sit just below
		// 1, and a bound of 1 would run an extra row.
		for (float u = 0f; u < 0.9999f; u += uStep)
		{
			for (float v = 0f; v < 0.9999f; v += vStep)
			{
				float nextU = u + uStep;
				float nextV = v + vStep;
				// c0 to c3 go around the cell, and both triangles share the c0–c2 diagonal.
				Bilerp(u, v, ref p0, ref p1, ref p2, ref p3, out Vector32 c0);
				Bilerp(nextU, v, ref p0, ref p1, ref p2, ref p3, out Vector32 c1);
				Bilerp(nextU, nextV, ref p0, ref p1, ref p2, ref p3, out Vector32 c2);
				Bilerp(u, nextV, ref p0, ref p1, ref p2, ref p3, out Vector32 c3);
				output.Add(new Triangle2(c0, c1, c2, Color, Guid.Empty, FirstTag));
				output.Add(new Triangle2(c0, c2, c3, Color, Guid.Empty, FirstTag));
			}
		}
	}

	/// <summary>
	/// s runs along p0→p1 and p3→p2, and t blends between those two points. (0,0) gives p0, (1,0)
	/// gives p1, (1,1) gives p2, (0,1) gives p3, and (0.5,0.5) is the average of all four.
	/// </summary>
	public static void Bilerp(float s, float t, ref Vector32 p0, ref Vector32 p1, ref Vector32 p2, ref Vector32 p3, out Vector32 result)
	{
		Vector32 a = (1f - s) * p0 + s * p1;
		Vector32 b = (1f - s) * p3 + s * p2;
		result = a * (1f - t) + b * t;
	}
}
internal static class PropertyCopier
{
	/// <summary>
	/// Loops over the public properties of type and looks up same-named properties, using a
	/// case-sensitive match, on the runtime types of source and target. A name missing on either
	/// side is skipped.
	/// </summary>
	public static void CopyPropertiesTo(object source, Type type, object target)
	{
		PropertyInfo[] properties = source.GetType().GetProperties();
		PropertyInfo[] properties2 = target.GetType().GetProperties();
		PropertyInfo[] properties3 = type.GetProperties();
		for (int i = 0; i < properties3.Length; i++)
		{
			PropertyInfo targetProperty = properties3[i];
			PropertyInfo propertyInfo = properties.FirstOrDefault((PropertyInfo a) => a.Name.Equals(targetProperty.Name));
			PropertyInfo propertyInfo2 = properties2.FirstOrDefault((PropertyInfo a) => a.Name.Equals(targetProperty.Name));
			if (propertyInfo != null && propertyInfo2 != null)
			{
				propertyInfo2.SetValue(target, propertyInfo.GetValue(source));
			}
		}
	}

	/// <summary>
	/// Does the same copy as CopyPropertiesTo with the roles named the other way: values flow from
	/// source into target.
	/// </summary>
	public static void CopyPropertiesFrom(object target, Type type, object source)
	{
		PropertyInfo[] properties = target.GetType().GetProperties();
		PropertyInfo[] properties2 = source.GetType().GetProperties();
		PropertyInfo[] properties3 = type.GetProperties();
		for (int i = 0; i < properties3.Length; i++)
		{
			PropertyInfo sourceProperty = properties3[i];
			PropertyInfo propertyInfo = properties.FirstOrDefault((PropertyInfo a) => a.Name.Equals(sourceProperty.Name));
			PropertyInfo propertyInfo2 = properties2.FirstOrDefault((PropertyInfo a) => a.Name.Equals(sourceProperty.Name));
			if (propertyInfo != null && propertyInfo2 != null)
			{
				propertyInfo.SetValue(target, propertyInfo2.GetValue(source));
			}
		}
	}
}
/// <summary>
/// The same string id is used as the tag and as the file opened in OnChanged.
/// </summary>
[MenuItem(CommandCategory.Mesh, "\r\nWith this command you can extrude any open holes to a choosen plane. You have the option to close the open end.\r\nThis command assumes sensible geometry with naked edges forming a consistent loop.\r\n", 0)]
internal sealed class ExtrudeHolesCommand : DocumentBase
{
	public ExtrudeHolesCommand()
		: base(StringPool.GetString(313781706))
	{
		SetTag(StringPool.GetString(313721482));
		SetDescription(StringPool.GetString(313747025));
		SetItemType(typeof(ArcFillSample));
		base.DefaultHeight = 1067;
	}

	public override string GetToolName()
	{
		return ResourceStrings.ResourceString302();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString303();
	}

	protected override void OnChanged(EventArgs pr)
	{
		base.OnChanged(pr);
		// Nothing opens unless the main form reports that the PathTool panel can be opened.
		if (AppBootstrap.GetMainForm().CanOpenPanel<PathTool>())
		{
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313721482), false);
			PathTool tool = new PathTool(document);
			Attach(tool, document);
		}
	}
}
[MenuItem(CommandCategory.View, "Shaded: draws the only the surface without borders.", 0)]
internal sealed class ShadedViewCommand : SettingsPageBase
{
	public ShadedViewCommand()
		: base(StringPool.GetString(313774679))
	{
		SetTag(StringPool.GetString(313705641));
		SetDescription(StringPool.GetString(313705641));
		SetItemType(typeof(ArcIcon));
		SetKey(MiteZa.fservices.KeyService.FKey.F5);
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString0322();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString0322();
	}

	/// <summary>
	/// Resets the feature flags before setting the slice mode and publishing the view options.
	/// </summary>
	protected override void OnChanged(EventArgs pr)
	{
		base.OnChanged(pr);
		ResetFeatureFlags();
		PrintSession.SliceMode = RenderPass.Hand;
		SetActive(true);
		MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, false, false, true));
	}
}
[MenuItem(CommandCategory.Supports, "The cross shaped support allows you to create a wall type support with multiple contact points. 2 by default. ", 0)]
internal sealed partial class CrossSupportCommand : DocumentBase
{
	public CrossSupportCommand()
		: base(StringPool.GetString(313601908))
	{
		SetTag(StringPool.GetString(313720972));
		SetDescription(StringPool.GetString(313745250));
		SetItemType(typeof(TrapezoidSample));
		SetModified(true);
		SetCategory(ResourceStrings.GetText051());
		base.DefaultHeight = 1110;
	}

	public override string GetToolName()
	{
		return ResourceStrings.ResourceString036();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.ResourceString037();
	}

	protected override void OnChanged(EventArgs pr)
	{
		base.OnChanged(pr);
		// The command is highlighted and activated, and the panel is shown, only if the tool
		// switch succeeds. DisableSupportMode clears the active state but not the highlight.
		if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.ResourceString036(), ApplyCrossSupport, DisableSupportMode, true, 0, false), false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetCurrentSupportProfile().SupportCrossSettings);
			AppBootstrap.GetMainForm().ShowPanel(panel, document, focus: true);
		}
	}

	/// <summary>
	/// The points picked on each model, in pick order, become one cross support chain bound to
	/// that model.
	/// </summary>
	public void ApplyCrossSupport()
	{
		// Points and normals come from the same picks in the same order, so index i in both lists
		// refers to one pick. If there are no picks, nothing is submitted.
		CompositeNode composite = new CompositeNode();
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			List<Vector32> points = picks.Select(p => p.anchor).ToList();
			List<Vector32> normals = picks.Select(p => p.alignment).ToList();
			composite.Add(new ElementBinding(picks.Key, new SupportCrossObject(picks.Key, points, normals, false, PrintSession.GetCurrentSupportProfile().SupportCrossSettings)));
		}
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.Submit(composite, false);
		}
	}

	public void DisableSupportMode()
	{
		SetActive(false);
	}
}
internal sealed class SettingsApplier
{
	public static void ApplySettings(int location, bool transpose, ref Matrix42 matrix)
	{
		// The sixteen elements are passed row by row, M11 through M44, and transpose is forwarded
		// unchanged.
		AppBootstrap.GetDeviceService().GlUniformMatrix4(location, transpose, matrix.M11(), matrix.M12(), matrix.M13(), matrix.M14(), matrix.M21(), matrix.M22(), matrix.M23(), matrix.M24(), matrix.M31(), matrix.M32(), matrix.M33(), matrix.M34(), matrix.M41(), matrix.M42(), matrix.M43(), matrix.M44());
	}
}
/// <summary>
/// None of the setters check anything, so currentvalue can lie outside minvalue and maxvalue.
/// </summary>
internal sealed class NumericParameter4
{
	private string typeName;

	private double currentValue;

	private double defaultValue;

	private double maxValue;

	private double minValue;

	private double maxAlarmValue;

	private double minAlarmValue;

	private double stepValue;

	private int decimalPlaces;

	private string toolTip;

	private string showName;

	private string unitName;

	private bool isVisible;

	private bool isEnabled;

	public string Type
	{
		get
		{
			return typeName;
		}
		set
		{
			typeName = value;
		}
	}

	public double currentvalue
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
		}
	}

	public double defaultvalue
	{
		get
		{
			return defaultValue;
		}
		set
		{
			defaultValue = value;
		}
	}

	public double maxvalue
	{
		get
		{
			return maxValue;
		}
		set
		{
			maxValue = value;
		}
	}

	public double minvalue
	{
		get
		{
			return minValue;
		}
		set
		{
			minValue = value;
		}
	}

	public double maxalarmvalue
	{
		get
		{
			return maxAlarmValue;
		}
		set
		{
			maxAlarmValue = value;
		}
	}

	public double minalarmvalue
	{
		get
		{
			return minAlarmValue;
		}
		set
		{
			minAlarmValue = value;
		}
	}

	public double stepvalue
	{
		get
		{
			return stepValue;
		}
		set
		{
			stepValue = value;
		}
	}

	/// <summary>
	/// The @ prefix lets the keyword decimal serve as the property name; reflection sees the name
	/// as "decimal".
	/// </summary>
	public int @decimal
	{
		get
		{
			return decimalPlaces;
		}
		set
		{
			decimalPlaces = value;
		}
	}

	public string tooltip
	{
		get
		{
			return toolTip;
		}
		set
		{
			toolTip = value;
		}
	}

	public string showname
	{
		get
		{
			return showName;
		}
		set
		{
			showName = value;
		}
	}

	public string Unit
	{
		get
		{
			return unitName;
		}
		set
		{
			unitName = value;
		}
	}

	public bool visible
	{
		get
		{
			return isVisible;
		}
		set
		{
			isVisible = value;
		}
	}

	public bool enable
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}
}
