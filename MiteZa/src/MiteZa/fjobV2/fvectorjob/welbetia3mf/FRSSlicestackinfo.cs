/*
 * Wraps the slicestackinfo element. Because XmlElement sits on a List, each repeated slicestack
 * child becomes one list entry, in document order, with no extra wrapper element.
 */
using System;
using System.Collections.Generic;

namespace MiteZa.fjobV2.fvectorjob.welbetia3mf
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("slicestackinfo")]
    public sealed class FRSSlicestackinfo
    {
        //< slicestack no = "0" contenttype = "image/png" geometry = "1.0;1.0" > Slices / slice0.png;Slices/slice0a.png;Slices/slice0b.png;Slices/slice0c.png </ slicestack >
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "slicestack")]
        public List<FRSSlicestack> SliceStacks { get; set; }
    }
}
