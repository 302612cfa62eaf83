//秒をさまざまな単位に変換
public static class TimeUtil
{

    /// <summary>
    /// Integer division truncates at each step; e.g. 90000 seconds gives 1500 minutes, 25 hours, 1
    /// day, 0 weeks and 0 months.
    /// </summary>
    public static string GetElapsedTimeText(this int elapsedSeconds){
        string ret = string.Empty;
        
        int minutes = elapsedSeconds / 60;
        int hours = minutes / 60;
        int days = hours / 24;
        int weeks = days / 7;
        int months = days / 30;

        // The largest nonzero unit wins, and a month counts as 30 days, so 35 days shows as 1
        // month rather than 5 weeks.
        if(months > 0){
           ret = months + GameString.GetString(Message.Common_msg.FRIEND_TIME_C);
        }
        else if(weeks > 0){
            ret = weeks + GameString.GetString(Message.Common_msg.FRIEND_TIME_W);
        }
        else if(days > 0){
            ret = days + GameString.GetString(Message.Common_msg.FRIEND_TIME_D);
        }
        else if(hours > 0){
            ret = hours + GameString.GetString(Message.Common_msg.FRIEND_TIME_H);
        }
        else {
            // Anything under an hour is shown in minutes, including 0 for fewer than 60 seconds.
            ret = minutes + GameString.GetString(Message.Common_msg.FRIEND_TIME_M);
        }
        return ret;
    }

}
