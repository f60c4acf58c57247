/// <summary>
/// Public int fields let serializers fill each value by name.
/// </summary>
[System.Serializable]
public class StatusAilmentsBlock
{
    public int faint;
    public int flame;
    public int slow;
    public int shock;
    public int poison;
    public int dark;
    public int freeze;
    /// <summary>
    /// Starts as three zeros, so an unset array still has three entries.
    /// </summary>
    public int[] knockBack = new int[3];
}
