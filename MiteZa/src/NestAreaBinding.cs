/*
 * Ties one nest area to one machine and applies changes to the machine's nestareas list. Begin and
 * Complete append the area and Advance removes it; each first creates the list if it is null and
 * then publishes a NestAreaChangedMessage on the message bus.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class NestAreaBinding : Timestamp, IProgressReporter
{
    MiteZa.fsettings.public_objects.NestArea nesta;
   MiteZa.fsettings.Machine cmachine ;
    public NestAreaBinding(MiteZa.fsettings.public_objects.NestArea _nesta,MiteZa.fsettings.Machine m)
    {
        SetNestArea(_nesta);
        SetMachine(m);
    }

    public MiteZa.fsettings.public_objects.NestArea GetNestArea()
    {
        return nesta;
    }
    public void SetNestArea(MiteZa.fsettings.public_objects.NestArea _nesta)
    {
       
        this.nesta = _nesta;
    }
    public MiteZa.fsettings.Machine GetMachine()
    {
        return cmachine;
    }
    public void SetMachine(MiteZa.fsettings.Machine _machine)
    {

        this.cmachine = _machine;
    }
    public void Begin()
    {
        if(GetMachine().nestareas==null)
        {
            GetMachine().nestareas = new List<MiteZa.fsettings.public_objects.NestArea>();
        }
        // List.Add does not check for an existing entry, so every call to Begin or Complete
        // appends another reference.
        GetMachine().nestareas.Add(GetNestArea());
        MessageBus.GetInstance().Publish<NestAreaChangedMessage>(new NestAreaChangedMessage());
    }
    public void Advance()
    {
        if (GetMachine().nestareas == null)
        {
            GetMachine().nestareas = new List<MiteZa.fsettings.public_objects.NestArea>();
        }
        // Remove drops only the first matching reference and changes nothing when the area is
        // absent, but the message is still published.
        GetMachine().nestareas.Remove(GetNestArea());

           MessageBus.GetInstance().Publish<NestAreaChangedMessage>(new NestAreaChangedMessage());
    }
    public void Complete()
    {
        Begin();
    }
    public string GetStatusText()
    {
        #region FC
        string str = "Add new Nest Area:";
        #endregion
        // No separator is added, so an area named "N1" gives "Add new Nest Area:N1".
        return str + GetNestArea().NaName;
    }
}
