/*
 * Carries the platform settings: reward amounts, wall-share text and photo, the game group and
 * other group ids. The constructor reads them from a JSONNode. ToJSON writes the same keys back,
 * with the amounts turned into strings, so the values can be re-read by the constructor.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace Com.Drasara.DwarfRush.Model.VkPlatform
{
    public class VkPlatformBaseParams
    {
        public readonly double moneyForConnect;
        public readonly double moneyForInvite;
        public readonly double moneyForJoinGameGroup;
        public readonly double moneyForShareOnWall;
        public readonly string shareLinkPhoto;
        public readonly string messageShareOnWall;
        public readonly string gameGroupId;
        private string[] otherGroups;

        public VkPlatformBaseParams (JSONNode paramsNode)
        {
            moneyForConnect        = paramsNode["money_connect"]         .AsDouble;
            moneyForInvite         = paramsNode["money_invite"]          .AsDouble;
            moneyForJoinGameGroup  = paramsNode["money_join_game_group"] .AsDouble;
            moneyForShareOnWall    = paramsNode["money_share_on_wall"]   .AsDouble;

            shareLinkPhoto         = paramsNode["share_link_photo"]      .Value;
            messageShareOnWall     = paramsNode["message_share_on_wall"] .Value;
            gameGroupId            = paramsNode["game_group_id"]         .Value;

            // The array length comes from the node's Count, and each element is read as a string.
            JSONNode otherGroupsNode = paramsNode["other_groups"];
            otherGroups = new string[otherGroupsNode.Count];
            for (int i = 0; i < otherGroups.Length; i++)
            {
                otherGroups[i] = otherGroupsNode[i].Value;
            }
        }

        public IEnumerable<string> OtherGroups
        {
            get
            {
                // Returns the stored array itself, typed as a sequence.
                return otherGroups;
            }
        }

        public JSONNode ToJSON()
        {
            JSONClass node = new JSONClass();
            // Each amount is written with double.ToString, so it becomes a JSON string value
            // rather than a number.
            node.Add("money_connect",         moneyForConnect       .ToString());
            node.Add("money_invite",          moneyForInvite        .ToString());
            node.Add("money_join_game_group", moneyForJoinGameGroup .ToString());
            node.Add("money_share_on_wall",   moneyForShareOnWall   .ToString());
            node.Add("message_share_on_wall", messageShareOnWall);
            node.Add("share_link_photo",      shareLinkPhoto);
            node.Add("game_group_id",         gameGroupId);

            JSONArray otherGroupsNode = new JSONArray();
            for (int i = 0; i < otherGroups.Length; i++)
                otherGroupsNode.Add(otherGroups[i]);
            node.Add("other_groups", otherGroupsNode);

            return node;
        }
    }
}
