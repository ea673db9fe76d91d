// FStl (the part's FTypes tag) is the name some callers give the part class itself.
global using FStl = MiteZa.objects.StlModel;
