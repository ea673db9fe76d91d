/// <summary>
/// Holds static state for checking persistable types and maps those types to numeric file-type ids.
/// BuildMaps scans the calling assembly for types that carry FileTypeAttribute and fills both
/// lookup directions; the two getters trigger it on first use. ValidateTypes creates each
/// attributed type and runs its property write and read against local writer and reader objects
/// while IsValidating is set. It logs the type when the NestingDepth change or the recorded name
/// lists disagree with PropertyCount or with each other. ReportMissingTypes scans two files for
/// type names and throws on the first name that Type.GetType cannot resolve.
/// </summary>
internal static class TypeRegistry
{
    public static short NestingDepth;

    public static bool Enabled = false;

    public static bool IsValidating;


    

    /// <summary>
    /// All five flags just return IsValidating, so they are true together and only while it is set.
    /// </summary>
    public static bool BigChanges => IsValidating;

    

    public static bool SkipBaseData => IsValidating;

    

    public static bool SkipBaseProperties => IsValidating;

    

    public static bool SkipBase => IsValidating;

    

    public static bool SuppressBase => IsValidating;

    public static System.Collections.Generic.List<string> FirstPassNames = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Entries returns the FirstPassNames list itself, so a change made through either name shows
    /// in the other.
    /// </summary>
    public static System.Collections.Generic.List<string> Entries => FirstPassNames;

    public static System.Collections.Generic.List<string> SecondPassNames = new System.Collections.Generic.List<string>();


    private static System.Collections.Generic.Dictionary<int, System.Type> typesById;

    private static System.Collections.Generic.Dictionary<System.Type, int> idsByType;

    public static void DecrementDepth()
    {
        NestingDepth--;
    }

    public static void IncrementDepth()
    {
        NestingDepth++;
    }

    public static short LoadDepth(ISettingsReader reader)
    {
        NestingDepth = reader.GetShortValue();
        return NestingDepth;
    }

    public static void ApplyDepth(DataWriter writer, short value)
    {
        writer.Ignore(value);
    }

    /// <summary>
    /// Built lazily: a null field triggers BuildMaps, which replaces both dictionaries at once.
    /// </summary>
    public static System.Collections.Generic.Dictionary<System.Type, int> GetIdsByType()
    {
        if (idsByType == null)
        {
            BuildMaps();
        }

        return idsByType;
    }

    public static System.Collections.Generic.Dictionary<int, System.Type> GetTypesById()
    {
        if (typesById == null)
        {
            BuildMaps();
        }

        return typesById;
    }

    /// <summary>
    /// Only a FileTypeAttribute declared on the type itself counts, since inherit is false, and
    /// only the first one found is used. Two types that share a TypeId make Add throw; by then both
    /// fields hold the partly filled maps, so the getters will not rebuild them.
    /// </summary>
    public static void BuildMaps()
    {
        typesById = new System.Collections.Generic.Dictionary<int, System.Type>();
        idsByType = new System.Collections.Generic.Dictionary<System.Type, int>();
        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
        assembly.GetTypes();
        foreach (System.Type type in assembly.GetTypes())
        {
            object[] arr = type.GetCustomAttributes(typeof(FileTypeAttribute), false);
            if (arr != null && arr.Length != 0)
            {
                FileTypeAttribute attribute = arr[0] as FileTypeAttribute;
                typesById.Add(attribute.TypeId, type);
                idsByType.Add(type, attribute.TypeId);
            }
        }
    }

    public static void ValidateTypes()
    {
        SettingsWriter2 writer = new SettingsWriter2();
        DefaultValueProvider reader = new DefaultValueProvider();
        System.Reflection.Assembly assembly = null;
        try
        {
            assembly = System.Reflection.Assembly.GetCallingAssembly();
            assembly.GetTypes();
        }
        catch (System.Exception e)
        {
            System.Console.WriteLine(e);
            throw;
        }

        foreach (System.Type t in assembly.GetTypes())
        {
            object[] arr = t.GetCustomAttributes(typeof(FileTypeAttribute), false);
            bool isOrder = false;
            if (arr != null && arr.Length != 0)
            {
                FileTypeAttribute attribute = arr[0] as FileTypeAttribute;
                isOrder = true;
                // The type needs a public parameterless constructor and must implement
                // IPersistable; otherwise CreateInstance or the cast throws and the loop stops.
                IPersistable order = (IPersistable)System.Activator.CreateInstance(t);
                int sum1 = 0;
                int sum2 = 0;
                // Depth and both name lists are reset before each type, so counts from one type do
                // not carry into the next.
                IsValidating = true;
                NestingDepth = 0;
                FirstPassNames.Clear();
                SecondPassNames.Clear();
                order.WriteProperties(writer);
                sum1 = NestingDepth;
                order.ReadProperties(reader);
                // sum1 is how far writing raised NestingDepth from 0, and sum2 is how far reading
                // lowered it. For example, with PropertyCount 3, depth rises to 3 and falls back
                // to 0, so sum1 = 3 and sum2 = -(0 - 3) = 3, and nothing is logged. If reading
                // stops at 1, sum2 is 2 and the type is logged.
                sum2 = -1 * (NestingDepth - sum1);
                if (((sum1 != order.PropertyCount) || (sum2 != order.PropertyCount)) || (sum2 != sum1))
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313615154) + t.Name + StringPool.GetString(313615125) + sum2.ToString() + StringPool.GetString(313615111) + sum1.ToString() + StringPool.GetString(313615351) + order.PropertyCount.ToString());
                }

                // After both passes, the two lists must hold the same names in the same order;
                // SequenceMatches compares the counts first, then each pair.
                if (!SequenceMatches(FirstPassNames, SecondPassNames))
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313615335) + t.Name + StringPool.GetString(313760777));
                    DebugDraw.LogDebugOutput(string.Join(StringPool.GetString(313768996), FirstPassNames.ToArray()));
                    DebugDraw.LogDebugOutput(string.Join(StringPool.GetString(313768996), SecondPassNames.ToArray()));
                }

                // An id with no matching FTypes member formats as its number, so it fails the name
                // comparison and is logged.
                MiteZa.io.FTypes fTypes = (MiteZa.io.FTypes)attribute.TypeId;
                if (!fTypes.ToString().Equals(t.Name))
                {
                    string str = StringPool.GetString(313615291);
                    string name = t.Name;
                    string str2 = StringPool.GetString(313760777);
                    MiteZa.io.FTypes fTypes2 = (MiteZa.io.FTypes)attribute.TypeId;
                    DebugDraw.LogDebugOutput(str + name + str2 + fTypes2.ToString());
                }

                // These resets run only if nothing above threw; otherwise IsValidating stays true.
                NestingDepth = 0;
                IsValidating = false;
            }

            // The interface is looked up by its pooled name. A type is logged when the first
            // method in that interface map is implemented in a base type rather than in the type
            // itself. It is logged again when it implements the interface without a
            // FileTypeAttribute.
            System.Type theType = t.GetInterface(StringPool.GetString(313621619));
            if (theType != null)
            {
                if (!t.GetInterfaceMap(theType).TargetMethods[0].DeclaringType.Equals(t))
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313621596) + t.Name + StringPool.GetString(313621560));
                }

                if (!isOrder)
                {
                    DebugDraw.LogDebugOutput(StringPool.GetString(313621596) + t.Name + StringPool.GetString(313621733));
                }
            }
        }
    }

    /// <summary>
    /// Both returned lists are discarded, so the call matters only for the exception ReadTypeNames
    /// may throw; a missing file adds nothing and raises no error.
    /// </summary>
    public static void ReportMissingTypes()
    {
        string file1 = StringPool.GetString(313621681);
        string file2 = StringPool.GetString(313621839);
        ReadTypeNames(file1);
        ReadTypeNames(file2);
    }

    private static System.Collections.Generic.List<string> ReadTypeNames(string path)
    {
        if (!System.IO.File.Exists(path))
        {
            return new System.Collections.Generic.List<string>();
        }

        string[] lines = System.IO.File.ReadAllLines(path);
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        string l;
        string[] s;
        foreach (string line in lines)
        {
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(line, StringPool.GetString(313621988)))
            {
                // At most 50 characters are taken from the match start: a match at index 10 in a
                // 30-character line gives Min(20, 50) = 20.
                l = line.Substring(match.Index, System.Math.Min(line.Length - match.Index, 50));
                // The name ends at the first comma. Then, if any of the control characters U+0001
                // to U+0003 appear, the first non-empty piece between them is taken. A window with
                // neither comma nor control character adds nothing.
                if (l.Contains(','))
                {
                    s = l.Split(new[] { ',' }, System.StringSplitOptions.None);
                    l = s[0];
                    if (l.Contains('\u0001') || l.Contains('\u0002') || l.Contains('\u0003'))
                    {
                        s = l.Split(new char[]{'\u0001', '\u0002', '\u0003'}, System.StringSplitOptions.RemoveEmptyEntries);
                        list.Add(s[0]);
                    }
                    else
                    {
                        list.Add(s[0]);
                    }
                }
                else if (l.Contains('\u0001') || l.Contains('\u0002') || l.Contains('\u0003'))
                {
                    string[] ws = l.Split(new char[]{'\u0001', '\u0002', '\u0003'}, System.StringSplitOptions.RemoveEmptyEntries);
                    list.Add(ws[0]);
                }
            }
        }

        // Duplicates are removed, then names that contain any of three pooled substrings are
        // dropped.
        list = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Where<string>(System.Linq.Enumerable.Distinct<string>(list), new System.Func<string, bool>((string str) =>
        {
            if (str.Contains(StringPool.GetString(313754951)))
            {
                return false;
            }

            if (str.Contains(StringPool.GetString(313729478)))
            {
                return false;
            }

            return !str.Contains(StringPool.GetString(313615162));
        })));
        {
            string typeTrueName;
            foreach (string typeName in list)
            {
                string[] ss = typeName.Split(new[] { '.' }, System.StringSplitOptions.None);
                typeTrueName = ss[ss.Length - 1];
                // Type.GetType with a name that is not assembly-qualified searches only the
                // calling assembly and the core library, and returns null when nothing matches.
                // The message uses the last dotted segment, so A.B.Widget reports Widget.
                if (System.Type.GetType(typeName) == null)
                {
                    throw new System.Exception(StringPool.GetString(313621970) + typeTrueName);
                }
            }

            return list;
        }
    }

    /// <summary>
    /// Lists of different length are unequal; otherwise the elements are compared pairwise with
    /// ordinal, case-sensitive string.Equals.
    /// </summary>
    private static bool SequenceMatches(System.Collections.Generic.List<string> first, System.Collections.Generic.List<string> second)
    {
        if (first.Count != second.Count)
        {
            return false;
        }

        for (int i = 0; i < first.Count; ++i)
        {
            if (!first[i].Equals(second[i]))
            {
                return false;
            }
        }

        return true;
    }
}
