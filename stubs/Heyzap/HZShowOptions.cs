// Stands in for the Heyzap ads SDK's show options.
namespace Heyzap
{
    public class HZShowOptions
    {
        public string Tag = "default";
    }

    public class HZIncentivizedShowOptions : HZShowOptions
    {
    }
}
