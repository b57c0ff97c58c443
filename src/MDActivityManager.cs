/*
 * Tracks two once-a-day timestamps, the last daily award and the last gift display, and answers
 * whether each is due. A timestamp equal to sDateBase means it was never recorded, so the matching
 * check passes at once. Otherwise the check needs MDHelper.DateDiffDay to report at least one day
 * since then. DoDailyAward and ResetShowGiftTime stamp the current local time, and Serialize and
 * Deserialize carry both timestamps through XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MDActivityManager : MonoBehaviour {

    /// <summary>
    /// Sentinel for "never recorded"; both timestamps start at it, so the first checks pass.
    /// </summary>
    public static DateTime sDateBase = new DateTime(2014, 11, 27);

    public int dailyMoneyAward;

    protected float lastTime;
    protected DateTime lastDateTime = sDateBase;

    protected DateTime showGiftTime = sDateBase;

    // Use this for initialization
    void Start () {

    }
	
    void Update () {
        
    }

    public bool CanDoDailyAward() {
        bool bRet = false;
        DateTime now = DateTime.Now;
        if(lastDateTime == sDateBase) {
            bRet = true;
        }
        else {
            int days = MDHelper.DateDiffDay(lastDateTime, now);
            if(days >= 1) {
                bRet = true;
            }
        }

        return bRet;
    }

    public bool DoDailyAward() {
        bool bRet = false;

        // Seconds since app start; not written by Serialize, so it is lost between sessions.
        lastTime = Time.time;
        lastDateTime = DateTime.Now;

        return bRet;
    }

    static Dictionary<string, int> bx;

    private int DateDiff(DateTime Date1, DateTime Date2, string Interval) {
        int result = 0;

        double yearLen = 365;
        double monthLen = 30;
        TimeSpan ts = Date2.Subtract(Date1);
        switch (Interval) {
            case "y":
                // Convert.ToInt32 rounds to nearest, ties to even, so 45 days / 30 = 1.5 gives 2.
                result = Convert.ToInt32(ts.Days / yearLen);
                break;
            case "M":
                result = Convert.ToInt32(ts.Days / monthLen);
                break;
            case "d":
                result = ts.Days;
                break;
            case "h":
                // Only the hours component of the span, so 1 day 3 hours gives 3; an unknown
                // interval gives 0.
                result = ts.Hours;
                break;
            case "m":
                result = ts.Minutes;
                break;
            case "s":
                result = ts.Seconds;
                break;
            case "ms":
                result = ts.Milliseconds;
                break;
            default:
                break;
        }

        return result;
    }

    public void Serialize(XmlDocument xml, XmlNode node) {
        XmlAttribute attr = xml.CreateAttribute("lastDateTime");
        // Written in the current culture's format, which Deserialize reads back with
        // DateTime.Parse.
        attr.Value = lastDateTime.ToString();
        node.Attributes.Append(attr);

        attr = xml.CreateAttribute("showGiftTime");
        attr.Value = showGiftTime.ToString();
        node.Attributes.Append(attr);
    }
    public void Deserialize(XmlDocument xml, XmlNode node) {
        string strValue = string.Empty;
        if(node.Attributes.GetNamedItem("lastDateTime") != null) {
            try {
                strValue = node.Attributes["lastDateTime"].Value;
                lastDateTime = DateTime.Parse(strValue);
            }
            catch(Exception) {

            }
        }        
        if(node.Attributes.GetNamedItem("showGiftTime") != null) {
            try {
                strValue = node.Attributes["showGiftTime"].Value;
                showGiftTime = DateTime.Parse(strValue);
            }
            catch(Exception) {

            }
        }
    }

    public DateTime GetShowGiftTime() {
        return showGiftTime;
    }

    public bool CanShowGift() {
        bool bRet = false;
        DateTime now = DateTime.Now;
        if(showGiftTime == sDateBase) {
            bRet = true;
        }
        else {
            int days = MDHelper.DateDiffDay(showGiftTime, now);
            if(days >= 1) {
                bRet = true;
            }
        }

        return bRet;
    }

    /// <summary>
    /// Call after showing the gift; CanShowGift then stays false until a day has passed.
    /// </summary>
    public void ResetShowGiftTime() {
        showGiftTime = DateTime.Now;
    }
}
