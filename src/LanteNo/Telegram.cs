namespace LanteNo
{
    /// <summary>
    /// A message from one entity to another. Telegrams are ordered by dispatch time, so delayed
    /// ones can be kept in time order.
    /// </summary>
    public class Telegram
    {
        public Telegram(double dispatchTime, int sender, int receiver, MessageType message, object extraInfo)
        {
            DispatchTime = dispatchTime;
            Sender = sender;
            Receiver = receiver;
            Message = message;
            ExtraInfo = extraInfo;
        }

        /// <summary>
        /// The ID of the sending entity, -1 when no entity sent it.
        /// </summary>
        public int Sender { get; private set; }

        public int Receiver { get; private set; }

        public MessageType Message { get; private set; }

        /// <summary>
        /// Time (in Time.time seconds) at which a delayed telegram is due; 0 for immediate ones.
        /// </summary>
        public double DispatchTime { get; private set; }

        public object ExtraInfo { get; private set; }

        public static bool operator <(Telegram t1, Telegram t2)
        {
            return t1.DispatchTime < t2.DispatchTime;
        }

        public static bool operator >(Telegram t1, Telegram t2)
        {
            return t1.DispatchTime > t2.DispatchTime;
        }
    }
}
