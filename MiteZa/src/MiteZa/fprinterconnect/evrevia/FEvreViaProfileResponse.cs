/*
 * Holds a list of FEvreViaProfile objects behind one read-write property; nothing creates the
 * list, so profiles stays null until set.
 */
using System.Collections.Generic;

namespace MiteZa.fprinterconnect.evrevia
{
    internal class FEvreViaProfileResponse
    {
        private List<FEvreViaProfile> profilesField;

        public List<FEvreViaProfile> profiles
        {
            get
            {
                FEvreViaProfileResponse fEvreViaProfileResponse = this;
                return fEvreViaProfileResponse.profilesField;
            }
            set
            {
                profilesField = value;
            }
        }
    }
}
