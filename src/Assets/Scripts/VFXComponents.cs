/*
 * Serializable group of SWF clip controllers for the salary, trade-result and police-light
 * effects; PlatformManager repositions the first three.
 */
using UnityEngine;


namespace GARTAREN.Eleven.Monopoly {

  [System.Serializable]
  public class VFXComponents {

    public FTRuntime.SwfClipController mSalary;
    public FTRuntime.SwfClipController mTradeAccepted;
    public FTRuntime.SwfClipController mTradeDeclined;
    public FTRuntime.SwfClipController mGoToJailPoliceLight;
    public FTRuntime.SwfClipController mGoToJailPoliceLight2;

  }

}
