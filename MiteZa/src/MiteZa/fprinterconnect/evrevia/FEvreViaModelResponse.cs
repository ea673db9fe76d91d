/*
 * Wraps a list of FEvreViaModel entries in its models property.
 */
using System.Collections.Generic;

namespace MiteZa.fprinterconnect.evrevia
{
    class FEvreViaModelResponse
    {
        List<FEvreViaModel> modelList;

        public List<FEvreViaModel> models { get => modelList; set => modelList = value; }
    }
}
