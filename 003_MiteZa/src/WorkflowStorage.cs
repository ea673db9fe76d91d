using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MiteZa;
using MiteZa.fsettings;
using MiteZa.fsettings.workflow;

internal static class WorkflowStorage {
    /// <summary>
    /// Writes the workflow as XML, overwriting an existing file; any failure comes back as a
    /// localized error text plus the exception message instead of being thrown.
    /// </summary>
    public static ValueHolder<bool> SaveWorkflow(string pPath, FWorkFlow pWF) {
        try {
            using System.IO.FileStream fs = new FileStream(pPath, FileMode.Create);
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
    /// Reads a workflow from XML; a missing file, bad XML or a non-FWorkFlow root all return an
    /// error holder and never throw.
    /// </summary>
    public static ValueHolder<FWorkFlow> LoadWorkflow(string pPath) {
        try {
            using FileStream _fs = new System.IO.FileStream(pPath, FileMode.Open);
            XmlSerializer _serializer = new System.Xml.Serialization.XmlSerializer(typeof(FWorkFlow));
            if ((_serializer.Deserialize(_fs) as FWorkFlow) is { } _workFlow) {
                return new ValueHolder<FWorkFlow>(_workFlow);
            }

            // Reached when deserialization yields null or another type.
            return new ValueHolder<FWorkFlow>($"{ResourceStrings.ResourceString225()}:{ResourceStrings.ResourceString203()}");
        }
        catch (Exception _e) {
            return new ValueHolder<FWorkFlow>($"{ResourceStrings.ResourceString225()}:{_e.Message}");
        }
    }

    /// <summary>
    /// Appends the six default toolbar steps in display order: file, prepare, connect, machine,
    /// tools, resin. Existing steps are kept, so calling this twice duplicates them.
    /// </summary>
    public static void AddDefaultSteps(FWorkFlow pCurrent) {
        FWorkFlowStep _stepFiles = new FWorkFlowStep("FW_Step_File");
        _stepFiles.AddCommand(ToolbarCommands.FileCommand1);
        _stepFiles.AddCommand(ToolbarCommands.FileCommand2);
        _stepFiles.AddCommand(ToolbarCommands.FileCommand3);
        pCurrent.Steps.Add(_stepFiles);

        FWorkFlowStep _stepPrepare = new FWorkFlowStep("FW_Step_Prepare");
        _stepPrepare.AddCommand(ToolbarCommands.PrepareCommand1);
        _stepPrepare.AddCommand(ToolbarCommands.PrepareCommand2);
        _stepPrepare.AddCommand(ToolbarCommands.PrepareCommand3);
        _stepPrepare.AddCommand(ToolbarCommands.PrepareCommand4);
        _stepPrepare.AddCommand(ToolbarCommands.PrepareCommand5);
        pCurrent.Steps.Add(_stepPrepare);

        FWorkFlowStep _stepConnect = new FWorkFlowStep("FW_Step_Connect");
        _stepConnect.AddCommand(ToolbarCommands.ConnectCommand1);
        _stepConnect.AddCommand(ToolbarCommands.ConnectCommand2);
        _stepConnect.AddCommand(ToolbarCommands.ConnectCommand3);
        pCurrent.Steps.Add(_stepConnect);

        FWorkFlowStep _stepMachine = new FWorkFlowStep("FW_Step_Machine");
        _stepMachine.AddCommand(ToolbarCommands.MachineCommand1);
        _stepMachine.AddCommand(ToolbarCommands.MachineCommand2);
        _stepMachine.AddCommand(ToolbarCommands.MachineCommand3);
        _stepMachine.AddCommand(ToolbarCommands.MachineCommand4);
        _stepMachine.AddCommand(ToolbarCommands.MachineCommand5);
        _stepMachine.AddCommand(ToolbarCommands.MachineCommand6);
        pCurrent.Steps.Add(_stepMachine);

        FWorkFlowStep _stepTools = new FWorkFlowStep("FW_Step_Tools");
        _stepTools.AddCommand(ToolbarCommands.ToolsCommand1);
        _stepTools.AddCommand(ToolbarCommands.ToolsCommand2);
        pCurrent.Steps.Add(_stepTools);

        FWorkFlowStep _stepResin = new FWorkFlowStep("FW_Step_Resin");
        _stepResin.AddCommand(ToolbarCommands.ResinCommand1);
        _stepResin.AddCommand(ToolbarCommands.ResinCommand2);
        pCurrent.Steps.Add(_stepResin);
    }
}
