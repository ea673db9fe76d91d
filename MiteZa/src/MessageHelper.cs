/*
 * Shows messages stored on the current machine by id, copies a message under a fresh id for
 * another machine, and maps MessageType to AlertLevel for display.
 */
using System;
using System.Linq;
using MiteZa.fsettings.public_objects;

internal static class MessageHelper {
    /// <summary>
    /// Returns silently when not on the main thread, when there is no current machine or no
    /// messages, or when pMachineId is null. The id is matched against each message's MmId, and
    /// only the first match is shown.
    /// </summary>
    public static void ShowMessageById(NotificationKind _messageDesc, Guid? pMachineId) {
        if (!SelectionHelper.IsOnMainThread()) {
            return;
        }

        if (PrintSession.GetCurrentMachine() is null) {
            return;
        }

        if (PrintSession.GetCurrentMachine().messages is null || PrintSession.GetCurrentMachine().messages.Count == 0) {
            return;
        }

        if (pMachineId is { }) {
            MachineMessage _msg = PrintSession.GetCurrentMachine().messages.FirstOrDefault(m => m.MmId.Equals(pMachineId.Value));
            if (_msg is not null) {
                AppBootstrap.GetLogger().ShowMessage(_msg.MmMessage, _msg.MmTitle, ToAlertLevel((MessageType)_msg.MmType));
            }
        }
    }

    /// <summary>
    /// The copy gets a new MmId and takes pMachineId as its machine, so it never shares an id with
    /// the source.
    /// </summary>
    public static MachineMessage CloneWithNewId(MachineMessage pI, Guid pMachineId) {
        MachineMessage _message = pI.CloneWithNewId();
        _message.MmId = System.Guid.NewGuid();
        _message.MmMachineId = pMachineId;

        return _message;
    }


    /// <summary>
    /// Success is shown as Info, and any value not listed here also falls back to Info.
    /// </summary>
    public static AlertLevel ToAlertLevel(MessageType pType) {
        if (pType == MessageType.info) {
            return AlertLevel.Info;
        }

        if (pType == MessageType.success) {
            return AlertLevel.Info;
        }

        if (pType == MessageType.warning) {
            return AlertLevel.Warning;
        }

        if (pType == MessageType.error) {
            return AlertLevel.Error;
        }

        if (pType == MessageType.none) {
            return AlertLevel.None;
        }

        return AlertLevel.Info;
    }


}
