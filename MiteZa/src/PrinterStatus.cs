/*
 * Printer device status that adds an FMiiCraftState value, a status text, a retry count and an
 * active flag to the base status. Each is reached through plain get/set methods, and ToString
 * renders everything as labelled text lines.
 */
using MiteZa.fprinterconnect.miicraft;
using System;

internal sealed class PrinterStatus : MiteZa.fprinterconnect.FDeviceStatus
{
	private FMiiCraftState miiCraftState;

	private string statusText;

	private int retryCount;

	private bool isActive;

	public FMiiCraftState GetMiiCraftState()
	{
		return miiCraftState;
	}

	public void SetMiiCraftState(FMiiCraftState value)
	{
		miiCraftState = value;
	}

	public string GetStatusText()
	{
		return statusText;
	}

	public void SetStatusText(string value)
	{
		statusText = value;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	public void SetRetryCount(int value)
	{
		retryCount = value;
	}

	public bool IsActive()
	{
		return isActive;
	}

	public void SetIsActive(bool value)
	{
		isActive = value;
	}

	public override string ToString()
	{
		// Builds eight labelled lines in fixed order: last update, printer type, serial number,
		// firmware, status text, state, active flag and retry count. Each line ends with
		// Environment.NewLine, including the last; the status text passes through ToStringOrEmpty.
		return StringPool.GetString(313628926) + lastUpdate.ToString() + Environment.NewLine + StringPool.GetString(313629033) + PrinterType + Environment.NewLine + StringPool.GetString(313629010) + SerialNumber + Environment.NewLine + StringPool.GetString(313628989) + FirmWareVersion + Environment.NewLine + StringPool.GetString(313628970) + CoreExtensions.ToStringOrEmpty(GetStatusText()) + Environment.NewLine + StringPool.GetString(313628814) + GetMiiCraftState().ToString() + Environment.NewLine + StringPool.GetString(313628948) + IsActive().ToString() + Environment.NewLine + StringPool.GetString(313629182) + GetRetryCount().ToString() + Environment.NewLine;
	}
}
