/*
 * Holds licence fields, serialises them to a fixed binary layout, and signs or verifies that
 * layout with RSA, SHA-256 and PKCS#1 v1.5 padding. ToBytes and ReadFromBytes must mirror each
 * other field for field, because signing, verification and the licence string all rest on the
 * ToBytes output. A licence string is the Base64 data, a separator, then the Base64 signature, and
 * TryParseLicense fills an object from one. Validate then runs the signature, product,
 * white-label, reserved, date and device checks in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

internal sealed class LicenseData
{
public int WhiteLabelId;

public int ProductId;

public Guid LicenseId;

public DateTime IssueDate;

public LicenseMode LicenseType;

public LicenseType LicenseEdition;

public bool HasExpiry;

public DateTime ExpiryDate;

public int TrialDays;

public int MaxSeats;

public bool HasMaintenance;

public DateTime MaintenanceDate;

private List<int> features;

private string notes;

private long extension;

public string DeviceId;

public int Quota1;

public int Quota2;

public int Quota3;

public int Quota4;

public int Quota5;

public int Quota6;

public int Quota7;

public int Quota8;

/// <summary>
/// Holds the RSA signature over the ToBytes output. It is null until Sign or TryParseLicense sets
/// it, and ToLicenseString throws without it.
/// </summary>
private byte[] signature;

/// <summary>
/// Empty, for TryParseLicense to fill from a licence string.
/// </summary>
public LicenseData()
{
}

/// <summary>
/// Starts a licence with a fresh LicenseId and today's UTC date at midnight; all other fields keep
/// their defaults.
/// </summary>
public LicenseData(int whiteLabelId,
int productId)
{
this.LicenseId = Guid.NewGuid();
this.WhiteLabelId = whiteLabelId;
this.ProductId = productId;
IssueDate = DateTime.UtcNow.Date;
}

/// <summary>
/// Builds a trial licence with an expiry date and a device binding; maintenance is off and its date
/// is set to today's UTC date.
/// </summary>
public LicenseData(int whiteLabelId,
int productId,
LicenseType licenseEdition,
DateTime expiryDate,
string deviceId,
int trialDays)
{
this.LicenseId = Guid.NewGuid();
this.WhiteLabelId = whiteLabelId;
this.ProductId = productId;
IssueDate = DateTime.UtcNow.Date;
LicenseType = LicenseMode.Trial;
this.LicenseEdition = licenseEdition;
HasExpiry = true;
this.ExpiryDate = expiryDate;
this.DeviceId = deviceId;
this.TrialDays = trialDays;
MaintenanceDate = DateTime.UtcNow.Date;
HasMaintenance = false;
}

public List<int> GetFeatures()
=> features;

public void SetFeatures(List<int> value)
=> features = value;

public string GetNotes()
=> notes;

public void SetNotes(string value)
=> notes = value;

public long GetExtension()
=> extension;

public void SetExtension(long value)
=> extension = value;

public byte[] GetSignature()
=> signature;

public void SetSignature(byte[] value)
=> signature = value;

/// <summary>
/// Reads fields in exactly the order ToBytes writes them, and dates come back as year, month and
/// day with no time. Invalid dates or truncated input throw, and any fields read before the throw
/// stay assigned.
/// </summary>
private void ReadFromBytes(byte[] license)
{

using var inBinaryReader = new BinaryReader(new MemoryStream(license));
{
this.WhiteLabelId = inBinaryReader.ReadInt32();
ProductId = inBinaryReader.ReadInt32();
LicenseId = new Guid(inBinaryReader.ReadBytes(16));
IssueDate = new DateTime(inBinaryReader.ReadInt32(), inBinaryReader.ReadInt32(), inBinaryReader.ReadInt32());
LicenseType = (LicenseMode)inBinaryReader.ReadInt32();
LicenseEdition = (LicenseType)inBinaryReader.ReadInt32();
HasExpiry = inBinaryReader.ReadBoolean();
ExpiryDate = new DateTime(inBinaryReader.ReadInt32(), inBinaryReader.ReadInt32(), inBinaryReader.ReadInt32());
TrialDays = inBinaryReader.ReadInt32();
MaxSeats = inBinaryReader.ReadInt32();
HasMaintenance = inBinaryReader.ReadBoolean();
MaintenanceDate = new DateTime(inBinaryReader.ReadInt32(), inBinaryReader.ReadInt32(), inBinaryReader.ReadInt32());
SetFeatures(SerializationExtensions.ReadIntList(inBinaryReader));
SetNotes(SerializationExtensions.ReadString(inBinaryReader));
SetExtension(inBinaryReader.ReadInt64());
DeviceId = SerializationExtensions.ReadString(inBinaryReader);
Quota1 = inBinaryReader.ReadInt32();
Quota2 = inBinaryReader.ReadInt32();
Quota3 = inBinaryReader.ReadInt32();
Quota4 = inBinaryReader.ReadInt32();
Quota5 = inBinaryReader.ReadInt32();
Quota6 = inBinaryReader.ReadInt32();
Quota7 = inBinaryReader.ReadInt32();
Quota8 = inBinaryReader.ReadInt32();
}
}

/// <summary>
/// Every date is written as three Int32 values, so the time of day is dropped. Reordering or adding
/// a field changes the bytes and so invalidates every existing signature.
/// </summary>
private byte[] ToBytes()
{

using var outStream = new MemoryStream();
using (var outBinaryWriter = new BinaryWriter(outStream))
{
outBinaryWriter.Write(WhiteLabelId);
outBinaryWriter.Write(ProductId);
outBinaryWriter.Write(LicenseId.ToByteArray());
outBinaryWriter.Write(IssueDate.Year);
outBinaryWriter.Write(IssueDate.Month);
outBinaryWriter.Write(IssueDate.Day);
outBinaryWriter.Write((int) LicenseType);
outBinaryWriter.Write((int) LicenseEdition);
outBinaryWriter.Write(HasExpiry);
outBinaryWriter.Write(ExpiryDate.Year);
outBinaryWriter.Write(ExpiryDate.Month);
outBinaryWriter.Write(ExpiryDate.Day);
outBinaryWriter.Write(TrialDays);
outBinaryWriter.Write(MaxSeats);
outBinaryWriter.Write(HasMaintenance);
outBinaryWriter.Write(MaintenanceDate.Year);
outBinaryWriter.Write(MaintenanceDate.Month);
outBinaryWriter.Write(MaintenanceDate.Day);
SerializationExtensions.WriteIntList(outBinaryWriter, GetFeatures());
SerializationExtensions.WriteString(outBinaryWriter, GetNotes());
outBinaryWriter.Write(GetExtension());
SerializationExtensions.WriteString(outBinaryWriter, DeviceId);
outBinaryWriter.Write(Quota1);
outBinaryWriter.Write(Quota2);
outBinaryWriter.Write(Quota3);
outBinaryWriter.Write(Quota4);
outBinaryWriter.Write(Quota5);
outBinaryWriter.Write(Quota6);
outBinaryWriter.Write(Quota7);
outBinaryWriter.Write(Quota8);
}

// Disposing the writer closes the stream, but MemoryStream.ToArray still returns the contents
// after the stream is closed.
return outStream.ToArray();
}

public string ToLicenseString()
{
var licenseDataString = Convert.ToBase64String(ToBytes());
if (GetSignature() == null || GetSignature().Length == 0)
throw new Exception(StringPool.GetString(313574520));
var signatureString = Convert.ToBase64String(GetSignature());

var licenseString = licenseDataString + StringPool.GetString(313757245) + signatureString;

return licenseString;
}

/// <summary>
/// Expects exactly two dot-separated Base64 parts, and any conversion or read error gives false.
/// The split sits outside the try, so a null string throws instead.
/// </summary>
public bool TryParseLicense(string licenseString)
{
var parts = licenseString.Split('.');
if (parts.Length != 2)
return false;

try
{
var licenseData = Convert.FromBase64String(parts[0]);
ReadFromBytes(licenseData);

var licenseSignature = Convert.FromBase64String(parts[1]);
SetSignature(licenseSignature);

return true;
}
catch (Exception)
{
return false;
}
}

/// <summary>
/// File read errors, such as a missing file, are not caught here and reach the caller.
/// </summary>
public bool TryLoadFile(string licensePath)
{
var licenseString = File.ReadAllText(licensePath);

return TryParseLicense(licenseString);
}

public void SaveToFile(string licenseFilePath)
{
var licenseString = ToLicenseString();
File.WriteAllText(licenseFilePath, licenseString);
}

/// <summary>
/// Signs the current field values, so changing any field afterwards makes VerifySignature fail. It
/// returns true whenever no exception is thrown.
/// </summary>
public bool Sign(string privateKey)
{
using (var rsa = RSA.Create())
{
RSAParameters rsaParameters = new RSAParameters();
RsaDerConverter.ImportPrivateKey(privateKey, ref rsaParameters);
rsa.ImportParameters(rsaParameters);

var licenseData = ToBytes();

SetSignature(rsa.SignData(licenseData, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

}

return true;
}

/// <summary>
/// Runs the checks in a fixed order and returns the first status that is not Success, so a bad
/// signature is reported before any product or date mismatch.
/// </summary>
public LicenseStatus Validate(string publicKey, DateTime? currentDate, bool clockBackCheck, int productId, int whiteLabelId, string deviceId)
{
LicenseStatus result = VerifySignature(publicKey);
if (result != LicenseStatus.Success)
return result;

result = CheckProduct(productId);
if (result != LicenseStatus.Success)
return result;

result = CheckWhiteLabel(whiteLabelId);
if (result != LicenseStatus.Success)
return result;

result = CheckReserved();
if (result != LicenseStatus.Success)
return result;

result = CheckDates(currentDate);
if (result != LicenseStatus.Success)
return result;

result = CheckDevice(deviceId);
if (result != LicenseStatus.Success)
return result;

return LicenseStatus.Success;
}

/// <summary>
/// Re-serialises the current fields with ToBytes and checks the stored signature against them. What
/// gets verified is the in-memory data, not the original string.
/// </summary>
public LicenseStatus VerifySignature(string publicKey)
{
using (var rsa = RSA.Create())
{
var rsaParameters = new RSAParameters();
RsaDerConverter.ImportPublicKey(publicKey, ref rsaParameters);
rsa.ImportParameters(rsaParameters);

var licenseData = ToBytes();

if (rsa.VerifyData(licenseData,GetSignature(),HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
return LicenseStatus.Success;
}

return LicenseStatus.LicenseInvalidSignature;
}

/// <summary>
/// A null date means the current UTC time. The result is IncorrectSystemTime if the date falls
/// before the running assembly file's creation day or before IssueDate, and LicenseExpired if it is
/// past ExpiryDate.
/// </summary>
public LicenseStatus CheckDates(DateTime? currentDate)
{
if (currentDate.HasValue == false)
currentDate = DateTime.UtcNow;

string executionLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
if (File.Exists(executionLocation))
{
DateTime created = File.GetCreationTime(executionLocation);
created = created.ToUniversalTime();

if (currentDate < created.Date)
return LicenseStatus.IncorrectSystemTime;
}

// IssueDate is stored at midnight, so any time on the issue day itself passes this check.
if (currentDate < IssueDate)
return LicenseStatus.IncorrectSystemTime;

// ExpiryDate is midnight once read back, so any currentDate after that midnight counts as expired,
// including later times on the expiry day itself.
if (ExpiryDate < currentDate)
return LicenseStatus.LicenseExpired;

return LicenseStatus.Success;
}

public LicenseStatus CheckWhiteLabel(int whiteLabelId)
{
if (this.WhiteLabelId == whiteLabelId)
return LicenseStatus.Success;

return LicenseStatus.WrongWhiteLabelId;
}

public LicenseStatus CheckProduct(int productId)
{
if (this.ProductId == productId)
return LicenseStatus.Success;

return LicenseStatus.WrongProductId;
}

public LicenseStatus CheckReserved()
{

return LicenseStatus.Success;
}

/// <summary>
/// A licence with no stored DeviceId accepts any device; otherwise the two ids must match exactly
/// under ordinal comparison.
/// </summary>
public LicenseStatus CheckDevice(string deviceId)
{
if (string.IsNullOrEmpty(this.DeviceId))
return LicenseStatus.Success;

if (deviceId.Equals(this.DeviceId))
return LicenseStatus.Success;

return LicenseStatus.WrongDeviceId;
}

/// <summary>
/// Builds a framed text summary with the id, type and edition, then Extension if it is positive,
/// then the type-specific lines. It adds defined FeatureKind names for feature values above 4, and
/// the maintenance date when HasMaintenance is set.
/// </summary>
public override string ToString()
{

string stringToReturn = "";

string dashedLine = StringPool.GetString(313769460);

stringToReturn = dashedLine + StringPool.GetString(313574492) + dashedLine + Environment.NewLine + Environment.NewLine;

stringToReturn += StringPool.GetString(313574476) + LicenseId.ToString() + Environment.NewLine;
stringToReturn += StringPool.GetString(313574459) + LicenseType.ToString() + Environment.NewLine;
stringToReturn += StringPool.GetString(313574444) + LicenseEdition.ToString() + Environment.NewLine;

if (GetExtension() > 0)
stringToReturn += StringPool.GetString(313574428) + GetExtension() + Environment.NewLine;

// Trial licences always show TrialDays and ExpiryDate, while Floating and MachineLocked licences
// show MaxSeats and show the expiry only when HasExpiry is set.
if (LicenseType == LicenseMode.Trial)
{
stringToReturn += StringPool.GetString(313574402) + TrialDays.ToString() + Environment.NewLine;
stringToReturn += StringPool.GetString(313574641) + ExpiryDate.ToShortDateString() + Environment.NewLine;
}

else if (LicenseType == LicenseMode.Floating)
{
stringToReturn += StringPool.GetString(313574621) + MaxSeats.ToString() + Environment.NewLine;
if (HasExpiry)
stringToReturn += StringPool.GetString(313574641) + ExpiryDate.ToShortDateString() + Environment.NewLine;
}

else if (LicenseType == LicenseMode.MachineLocked)
{
stringToReturn += StringPool.GetString(313574586) + MaxSeats.ToString() + Environment.NewLine;
if (HasExpiry)
stringToReturn += StringPool.GetString(313574641) + ExpiryDate.ToShortDateString() + Environment.NewLine;
}

foreach (int entitlement in GetFeatures())
{
if (entitlement <= 4)
continue;

if (Enum.IsDefined(typeof(FeatureKind), entitlement))
{
FeatureKind enumEntitlement = (FeatureKind)entitlement;
stringToReturn += StringPool.GetString(313574547) + enumEntitlement.ToString() + Environment.NewLine;
}
}

if (HasMaintenance)
stringToReturn += StringPool.GetString(313574531) + MaintenanceDate.ToShortDateString() + Environment.NewLine;

stringToReturn += Environment.NewLine + dashedLine + StringPool.GetString(313574492) + dashedLine;

return stringToReturn;
}
}
