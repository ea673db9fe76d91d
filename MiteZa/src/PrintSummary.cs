/*
 * Holds the cost, currency, print time and volume of one print, with JSON property names that fix
 * the serialized keys such as "print_time".
 */
using MiteZa;
using fsettings = MiteZa.fsettings;
using System.Text.Json.Serialization;

internal sealed class PrintSummary
{
	private float cost;
	private float printTime;
	private float volume;
	private string currency = "USD";


	public PrintSummary() { }


	/// <summary>
	/// Cost and currency are copied from the profile and print time is stored in seconds as given;
	/// "USD" remains the currency only when the parameterless constructor is used.
	/// </summary>
	public PrintSummary(fsettings.PrintProfile printProfile, float volume, float printTimeSeconds)
	{
		this.Cost = printProfile.Cost;
		this.Currency = printProfile.CostCurrency;
		this.PrintTime = printTimeSeconds;
		this.Volume = volume;
	}


	[JsonPropertyName("cost")]
	public float Cost
	{
		get { return cost; }
		set { cost = value; }
	}


	[JsonPropertyName("currency")]
	public string Currency
	{
		get { return currency; }
		set { currency = value; }
	}


	[JsonPropertyName("print_time")]
	public float PrintTime
	{
		get { return printTime; }
		set { printTime = value; }
	}


	[JsonPropertyName("volume")]
	public float Volume
	{
		get { return volume; }
		set { volume = value; }
	}


	public override string ToString()
	{
		return $"PERCOST: {Cost} C: {Currency} S: {PrintTime} V: {Volume}";
	}
}
