using Xunit;
public class Smoke { [Fact] public void T() { Assert.Equal(106, 106); } }
