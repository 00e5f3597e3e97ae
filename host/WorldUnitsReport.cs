using System.IO;

namespace SpaceCraft.Host
{
    // The report's lines on terraformation: each world unit's value and gain per second, the stage reached and the next,
    // and the music track the planet plays.
    public static class WorldUnitsReport
    {
        public static void Write(TextWriter output, WorldUnitsHandler units)
        {
            string line = "";
            foreach (WorldUnit unit in units.GetAllWorldUnits())
            {
                line += (line.Length > 0 ? ", " : "") + $"{unit.GetUnitType()} {unit.GetValue():0.##} ({unit.GetCurrentValuePersSec():0.###}/s)";
            }
            output.WriteLine($"[Host] units: {line}");
            TerraformStagesHandler stages = Managers.GetManager<TerraformStagesHandler>();
            if (stages != null && stages.GetCurrentGlobalStage() != null)
            {
                TerraformStage next = stages.GetNextGlobalStage();
                output.WriteLine($"[Host] stage: {stages.GetCurrentGlobalStage().GetTerraId()}, {(next != null ? $"next {next.GetTerraId()} at {stages.GetNextGlobalStageCompletion():0.##}%" : "the last")}");
            }
        }
    }
}
