namespace JaldeVik;

/// <summary>
/// A plain titled window for Overlay.TestInteractions: Hazel is dropped onto its top edge, then
/// it is closed to check that its platform disappears.
/// </summary>
internal sealed class TestSupportWindow : Window, IDisposable
{
    private bool closed;

    public TestSupportWindow()
    {
        Rect area = SystemParameters.WorkArea;
        Title = "Pixel Paws support test";
        ShowActivated = false;
        WindowStartupLocation = WindowStartupLocation.Manual;
        Width = 520;
        Height = 300;
        // The test drops Hazel 100 px above the top edge at Left + 100, so the edge sits well
        // below the top of the primary work area to leave her headroom on landing.
        Left = area.Left + (area.Width - Width) / 2;
        Top = area.Top + Math.Max(220, area.Height / 3);
        Closed += (_, _) => closed = true;
    }

    public void Dispose()
    {
        if (!closed) Close();
    }
}
