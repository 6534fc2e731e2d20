using Xunit;
public class ProbeTest { [Fact] public void Files() { Assert.True(System.IO.File.Exists("libuser32.so")); Assert.True(System.IO.File.Exists("PeldaTix.exe.config")); Assert.True(System.IO.Directory.Exists("Content/Logs")); } }
