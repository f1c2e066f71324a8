/*
 * Static helpers that create an AlphaBox on the high message-box layer, set its info string ID,
 * optional format arguments or literal text, and attach a callback. Every overload forwards to the
 * five-argument Pop.
 */
using UnityEngine;
using System.Threading.Tasks;

public static class GeneralMessageBoxController {
  public enum Style {
    none,
    Agree,
    AgreeCancel,
    RechargeCancel,
    AgreeRechargeCancel
  }

  public static async Task<AlphaBox> Pop(string id) {
    return await Pop(id, null, "", Style.Agree, null);
  }

  public static async Task<AlphaBox> Pop(string id, string text, System.Action<int> callback = null) {
    return await Pop(id, null, text, Style.Agree, callback);
  }

  public static async Task<AlphaBox> Pop(string id, string[] formats, System.Action<int> callback = null) {
    return await Pop(id, formats, "", Style.Agree, callback);
  }

  public static async Task<AlphaBox> Pop(string id, string text, Style style, System.Action<int> callback) {
    return await Pop(id, null, text, style, callback);
  }

  public static async Task<AlphaBox> Pop(string id, string[] formats, Style style, System.Action<int> callback) {
    return await Pop(id, formats, "", style, callback);
  }

  /// <summary>
  /// Format arguments are applied before literal text, so a non-empty text replaces the formatted
  /// label, while null or empty text leaves it as it is.
  /// </summary>
  public static async Task<AlphaBox> Pop(string id, string[] formats, string text, Style style, System.Action<int> callback) {
    var box = (await UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_High)) as AlphaBox;
    box.Init(id, "dialog_sclose");

    if (formats != null) {
      box.setFormatInfo(formats);
    }

    if (!string.IsNullOrEmpty(text)) {
      box.setInfoText(text);
    }
    box.SetCallback(callback);

    return box;
  }

}
