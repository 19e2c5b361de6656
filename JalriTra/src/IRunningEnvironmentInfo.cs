/*
 * Contract exposing the location of the running executable.
 */
namespace JalriTra
{
	public interface IRunningEnvironmentInfo
	{
		string ExecutableLocation { get; }
        
	}
}
