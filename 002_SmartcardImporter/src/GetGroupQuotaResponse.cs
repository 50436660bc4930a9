/*
 * Plain value type holding two public doubles and one public string, with no logic of its own.
 */
using System.Xml.Serialization;

public struct GetGroupQuotaResponse {
	public double QuotaAmount;
	public string QuotaPeriod;
	public double QuotaMaxAccumulation;
}
