/*
 * Contract for a save migration: its target version string and a Migrate step.
 */
namespace Welvalin.Shared.Scripts.Save.MIgrations
{
    public interface IMigration
    {
        string ToVersionNumber { get; }
        void Migrate();
    }
}
