/*
 * Holds a string channel group's channel names and its last timestamp, which starts at 0.0.
 */
namespace RENDANOR.LTT.MesDat
{
    class StringChannelGroupInfo
    {
        public double LastTimeStamp = 0.0;
        public string[] ChannelNames = new string[0];

        public StringChannelGroupInfo(string[] channelNames)
        {
            this.ChannelNames = channelNames;
            this.LastTimeStamp = 0.0;
        }
    }
}
