/*
 * Defines a contract with a single Read method that returns a string array.
 */
namespace FFXIV_ACT_Plugin.Memory.MemoryReader;

public interface IReadAntiVirus
{
	string[] Read();
}
