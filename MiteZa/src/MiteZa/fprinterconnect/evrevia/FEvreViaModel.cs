/*
 * Holds a printer model's id, name and profile id; ToString gives name <id, profile_id>, e.g. id 3
 * and profile 7 give "name <3, 7>".
 */
namespace MiteZa.fprinterconnect.evrevia
{
    class FEvreViaModel
    {
        int modelId;
        string modelName;
        int profileId;

        public int id { get => modelId; set => modelId = value; }
        public string name { get => modelName; set => modelName = value; }
        public int profile_id { get => profileId; set => profileId = value; }

        public override string ToString()
        {
            return name + " <" + id.ToString() + ", " + profile_id.ToString() + ">";
        }
    }

    
}
