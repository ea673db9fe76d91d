/*
 * Saves and loads an FWorkFlow as XML through XmlSerializer, and fills a workflow with its default
 * steps. Neither file method throws: each returns a ValueHolder that holds either the result or an
 * error text. That text is a resource string followed by ":" and the exception message.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MiteZa;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;

internal static class WorkflowStorage {
    /// <summary>
    /// FileMode.Create replaces any existing file at pPath. If serialization then fails, the error
    /// is returned and the file may be left empty or partly written.
    /// </summary>
    public static ValueHolder<bool> SaveWorkflow(string pPath, FWorkFlow pWF) {
        try {
            using System.IO.FileStream fs = new FileStream(pPath, FileMode.Create);
            // The using declarations dispose the writer before the stream, so the writer flushes
            // before the file closes.
            XmlSerializer _serializer = new XmlSerializer(typeof(FWorkFlow));
            using XmlWriter _writer = System.Xml.XmlWriter.Create(fs, TextUtilities.CreateWriterSettings());
            _serializer.Serialize(_writer, pWF);
            return new ValueHolder<bool>(true);
        }
        catch (Exception _e) {
            return new ValueHolder<bool>($"{ResourceStrings.ResourceString228()}:{_e.Message}");
        }
    }

    /// <summary>
    /// A missing file throws under FileMode.Open, and that exception is returned as an error like
    /// any other.
    /// </summary>
    public static ValueHolder<FWorkFlow> LoadWorkflow(string pPath) {
        try {
            using FileStream _fs = new System.IO.FileStream(pPath, FileMode.Open);
            XmlSerializer _serializer = new System.Xml.Serialization.XmlSerializer(typeof(FWorkFlow));
            // The as-cast gives null when the result is not an FWorkFlow; that case returns the
            // fixed second message instead.
            if ((_serializer.Deserialize(_fs) as FWorkFlow) is { } _workFlow) {
                return new ValueHolder<FWorkFlow>(_workFlow);
            }

            return new ValueHolder<FWorkFlow>($"{ResourceStrings.ResourceString225()}:{ResourceStrings.ResourceString203()}");
        }
        catch (Exception _e) {
            return new ValueHolder<FWorkFlow>($"{ResourceStrings.ResourceString225()}:{_e.Message}");
        }
    }

    /// <summary>
    /// Appends six steps, in a fixed order, to whatever Steps already holds. Calling it on a
    /// workflow that already has these steps adds duplicates. Within each step, commands keep the
    /// order in which they are added.
    /// </summary>
    public static void AddDefaultSteps(FWorkFlow pCurrent) {
        FWorkFlowStep _stepFiles = new FWorkFlowStep("FW_Step_File");
        _stepFiles.AddCommand(ToolbarCommands.NewFile);
        _stepFiles.AddCommand(ToolbarCommands.OpenFile);
        _stepFiles.AddCommand(ToolbarCommands.Import);
        // Each step is added only after its commands are set.
        pCurrent.Steps.Add(_stepFiles);

        FWorkFlowStep _stepPrepare = new FWorkFlowStep("FW_Step_Prepare");
        _stepPrepare.AddCommand(ToolbarCommands.Orientation);
        _stepPrepare.AddCommand(ToolbarCommands.Nesting);
        _stepPrepare.AddCommand(ToolbarCommands.Support);
        _stepPrepare.AddCommand(ToolbarCommands.Slice);
        _stepPrepare.AddCommand(ToolbarCommands.PrintChecks2);
        pCurrent.Steps.Add(_stepPrepare);

        FWorkFlowStep _stepConnect = new FWorkFlowStep("FW_Step_Connect");
        _stepConnect.AddCommand(ToolbarCommands.HttpUpload);
        _stepConnect.AddCommand(ToolbarCommands.UdpUpload);
        _stepConnect.AddCommand(ToolbarCommands.NanoDlp);
        pCurrent.Steps.Add(_stepConnect);

        FWorkFlowStep _stepMachine = new FWorkFlowStep("FW_Step_Machine");
        _stepMachine.AddCommand(ToolbarCommands.ListMachines);
        _stepMachine.AddCommand(ToolbarCommands.MachineList);
        _stepMachine.AddCommand(ToolbarCommands.MachineProfile);
        _stepMachine.AddCommand(ToolbarCommands.MachineExport);
        _stepMachine.AddCommand(ToolbarCommands.LoadMachine);
        _stepMachine.AddCommand(ToolbarCommands.MachineUpdate);
        pCurrent.Steps.Add(_stepMachine);

        FWorkFlowStep _stepTools = new FWorkFlowStep("FW_Step_Tools");
        _stepTools.AddCommand(ToolbarCommands.JoinDisjointMesh);
        _stepTools.AddCommand(ToolbarCommands.SplitDisjoint);
        pCurrent.Steps.Add(_stepTools);

        FWorkFlowStep _stepResin = new FWorkFlowStep("FW_Step_Resin");
        _stepResin.AddCommand(ToolbarCommands.SettingValue);
        _stepResin.AddCommand(ToolbarCommands.ActivateSupportProfile);
        // The resin step closes the list, so it always comes after the tools step.
        pCurrent.Steps.Add(_stepResin);
    }
}
