using System.Windows.Forms;

/// <summary>
///     A fix that a report line offers; the main window runs it when the line is activated.
/// </summary>
public abstract class ValidityCheck
{
    private bool active;

    public void SetActive(bool value)
    {
        this.active = value;
    }

    /// <summary>
    ///     Runs the check; true when it was applied.
    /// </summary>
    public abstract bool IsValid();
}

/// <summary>
///     Asks the user to confirm a finding of the report.
/// </summary>
public class ConfirmCheck : ValidityCheck
{
    private string marker;
    private string label;

    public ConfirmCheck(string marker, string label)
    {
        this.marker = marker;
        this.label = label;
        base.SetActive(false);
    }

    public override bool IsValid()
    {
        return MessageBox.Show(this.marker, this.label, MessageBoxButtons.OKCancel) == DialogResult.OK;
    }
}
