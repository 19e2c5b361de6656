/*
 * Contract exposing an endpoint id and its private certificate string.
 */
namespace JalriTra
{
	public interface IEndPointDataFile
	{
		string EndPointId { get; }
		string EndPointPrivateCertificate { get; }
        
	}
}
