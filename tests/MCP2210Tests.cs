using mcp2210_dll_m;
using Xunit;

public class MCP2210Tests
{
    [Fact]
    public void CountsTheChipsOfOneVidPid()
    {
        Assert.Equal(2, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x00DE));
        Assert.Equal(1, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x00DF));
        Assert.Equal(0, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x0000));
    }
}
