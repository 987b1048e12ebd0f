/// <summary>
/// A confirm-dialog button handler.
/// </summary>
public delegate void ConfirmHandleDelegate();
