/*
 * Serializable holder pairing a group identifier with a list of long tick values.
 */
using System.Collections.Generic;

[System.Serializable]
public class AdGroupData {
    public string groupId;
    public List<long> adTicks = new List<long>();
}
