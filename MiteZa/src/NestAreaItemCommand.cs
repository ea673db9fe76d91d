/*
 * Adds or removes one nest area on a machine's list. Begin removes it and Advance adds it, each
 * first creating the list when it is null and then publishing a NestAreaChangedMessage so
 * listeners refresh; Complete repeats Begin.
 */
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;

internal sealed class NestAreaItemCommand : Timestamp, IProgressReporter
{
  private NestArea nestArea;
  private Machine machine;

  public NestAreaItemCommand(NestArea nestArea, Machine machine)
  {
    SetNestArea(nestArea);
    SetMachine(machine);
  }

  public NestArea GetNestArea()
  {
    return nestArea;
  }

  public void SetNestArea(NestArea value)
  {
    nestArea = value;
  }

  public Machine GetMachine()
  {
    return machine;
  }

  public void SetMachine(Machine value)
  {
    machine = value;
  }

  public void Begin()
  {
    if (GetMachine().nestareas == null)
    {
      GetMachine().nestareas = new System.Collections.Generic.List<NestArea>();
    }
    // Removes only the first equal entry and does nothing when the area is absent.
    GetMachine().nestareas.Remove(GetNestArea());
    MessageBus.GetInstance().Publish(new NestAreaChangedMessage());
  }

  public void Advance()
  {
    if (GetMachine().nestareas == null)
    {
      GetMachine().nestareas = new System.Collections.Generic.List<NestArea>();
    }
    // No duplicate check, so calling Advance twice lists the area twice.
    GetMachine().nestareas.Add(GetNestArea());
    MessageBus.GetInstance().Publish(new NestAreaChangedMessage());
  }

  public void Complete()
  {
    Begin();
  }

  public string GetStatusText()
  {
    // Prefixes the area name with a pooled text; throws if the nest area is null.
    return StringPool.GetString(313783379) + GetNestArea().NaName;
  }
}
