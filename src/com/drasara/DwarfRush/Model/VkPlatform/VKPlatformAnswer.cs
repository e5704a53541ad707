/*
 * Parses a platform reply as JSON and keeps its money_recieved field as a double.
 */
using SimpleJSON;

namespace Com.Drasara.DwarfRush.Model.VkPlatform
{
    public class VKPlatformAnswer
    {
        public readonly double moneyRecieved;

        public VKPlatformAnswer(string answer)
        {
            JSONNode node = JSON.Parse(answer);
            moneyRecieved = node["money_recieved"].AsDouble;
        }
    }
}
