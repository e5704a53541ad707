// Stand-in for the native VK platform connector (Java class com.drasara.vkSocialPlatform.VkSocialUnityConnector,
// an Android plug-in that is not here). It keeps the callback it is given and takes the base parameters without
// use; show() answers through UnitySendMessage with the coins it was set to give (default nothing).
using UnityEngine.StandIn;

namespace Natives
{
    public class VkSocialUnityConnector
    {
        public const string JavaClass = "com.drasara.vkSocialPlatform.VkSocialUnityConnector";

        string callbackObject;
        string callbackMethod;

        public int Shows { get; private set; }
        public long MoneyToGive;

        public VkSocialUnityConnector getInstance()
        {
            return this;
        }

        public void setUnityCallback(string goName, string methodName)
        {
            callbackObject = goName;
            callbackMethod = methodName;
        }

        public void setBaseParameters(string parameters)
        {
        }

        public void show()
        {
            Shows++;
            if (MoneyToGive > 0 && callbackObject != null)
            {
                Host.UnitySendMessage(callbackObject, callbackMethod, "{\"money_recieved\":" + MoneyToGive + "}");
            }
        }
    }
}
