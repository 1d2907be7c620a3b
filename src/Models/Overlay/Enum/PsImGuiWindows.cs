/*
 * Lists the overlay windows by name. Each value comes from its place in the list, so inserting a
 * member renumbers every member after it.
 */
namespace PrincessStudioDefinition.Models.Overlay.Enum
{
    public enum PsImGuiWindows
    {
        AutoUB_CLI,
        AutoUB_GUI,
        BathEdit,
        BattleResult,
        BattleVisualizer,
        BuffBattleStatusX,
        BuffBattleStatusY,
        BuffBattleStatusZ,
        DUNGEONEDITOR_USER,
        InputUB,
        JsonImportForm,
        LogBattleStatusX,
        LogBattleStatusY,
        LogBattleStatusZ,
        Output,
        ServerSettings,
        StateDetailPage,
        CharaEditor,
        MessageBox,
        TimelineNamer,
        TimelineNamerUsingCsv,
        StatusBar,
    }
}
