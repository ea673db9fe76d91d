using System.Collections.Generic;
using System.Linq;
using MiteZa.io;

namespace MiteZa.objects
{
    /// <summary>
    /// Internal sprue reservoir: the picked points on the model are joined to one reservoir node,
    /// built like the internal star sprue but with the joint moved Length out along the picked
    /// normals, as the single sprue places its end.
    /// </summary>
    [FileType(FTypes.FSprueReservoirInternal)]
    internal sealed class FSprueReservoirInternal : AttachedLine, IPersistable
    {
        /// <summary>
        /// A reservoir sprue on the model, named like the sprue reservoir tool.
        /// </summary>
        public FSprueReservoirInternal(StlModel model, FSprueReservoirInternalSettings settings) : base(model, settings, ResourceStrings.LocalizedString1952(), false)
        {
        }

        public FSprueReservoirInternal()
        {
        }

        public new void WriteProperties(DataWriter writer)
        {
            if (!TypeRegistry.IsValidating)
            {
                base.WriteProperties(writer);
            }
            TypeRegistry.ApplyDepth(writer, PropertyCount);
        }

        public new void ReadProperties(ISettingsReader reader)
        {
            if (!TypeRegistry.IsValidating)
            {
                base.ReadProperties(reader);
            }
            TypeRegistry.LoadDepth(reader);
        }

        /// <summary>
        /// This type adds no properties of its own.
        /// </summary>
        public short PropertyCount => 0;

        public FSprueReservoirInternal Clone()
        {
            return (FSprueReservoirInternal)CreateClone();
        }

        protected override Part CreateClone()
        {
            FSprueReservoirInternal copy = (FSprueReservoirInternal)base.CreateClone();
            copy.SetSettings(GetSettings().Clone());
            return copy;
        }

        /// <summary>
        /// Rebuilds from scratch: the reservoir node (DiameterEnd) lies Length away from the centroid
        /// of the points along their mean normal, and each point gets an object node
        /// (DiameterObject) linked to it by a DiameterMiddle cylinder.
        /// </summary>
        public void BuildReservoir(List<Vector32> points, List<Vector32> normals)
        {
            ClearAll();
            FSprueReservoirInternalSettings settings = (FSprueReservoirInternalSettings)GetSettings();
            Vector32 centre = new Vector32(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
            Vector32 direction = new Vector32(normals.Average(n => n.X), normals.Average(n => n.Y), normals.Average(n => n.Z)).Normalized();
            TraceSegment reservoir = new TraceSegment(GetModel(), NodeKind2.End, centre + direction * settings.Length, settings.DiameterEnd, 0f, NodeFlag.None, 1f);
            foreach (Vector32 point in points)
            {
                TraceSegment contact = new TraceSegment(GetModel(), NodeKind2.Begin, point, settings.DiameterObject, 0f, NodeFlag.None, 1f);
                AddLink(new NodeLinkElement(LinkKind.Middle, contact, reservoir, settings.DiameterMiddle, LineKind.Round));
            }
        }

        /// <summary>
        /// Needs BuildReservoir to have run first: rescales the object nodes, the reservoir node and
        /// the links to the new diameters.
        /// </summary>
        public override void ApplySettings(FAttachedObjectSettings attachedObjectSettings)
        {
            FSprueReservoirInternalSettings settings = (FSprueReservoirInternalSettings)attachedObjectSettings;
            SetSettings(settings);
            foreach (var node in GetItems().Where(n => n.GetKind() == NodeKind2.Begin).ToList())
            {
                node.Rescale(settings.DiameterObject, true);
            }
            GetItems().Where(n => n.GetKind() == NodeKind2.End).FirstOrDefault().Rescale(settings.DiameterEnd, false);
            foreach (var link in GetLinks().Where(l => l.GetOwner() == LinkKind.Middle).ToList())
            {
                link.SetDimensionOffset(settings.DiameterMiddle);
            }
        }
    }
}
