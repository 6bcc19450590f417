// Stand-in for SRDebugger's options change notification: the delegate the game's SROptions event is declared with.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
