/// <summary>
/// Replay counter variant that shows the amount taken so far instead of what remains.
/// </summary>
public class BattleReplayResourceCounter : BattleResourceCounter
{
    protected override void updateText()
    {
        this._textAmount.text = this._curAmount.ToString();
    }
}
