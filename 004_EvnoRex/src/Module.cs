/// <summary>
/// Declares a static line callback with six unsigned parameters and an empty body.
/// </summary>
internal class Module {
  public static void lineCallbackFunc(uint dwDevice, uint dwMsg, uint dwCallbackInstance, uint dwParam1, uint dwParam2, uint dwParam3) {
  }
}
