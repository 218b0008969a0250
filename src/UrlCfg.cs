/// <summary>
/// 服务器地址配置，属性名即urlcfg.xml中的标签名
/// </summary>
public class UrlCfg {
    /// <summary>
    /// cdn_url has no getter method and is read only through this property.
    /// </summary>
    public string cdn_url { get; set; }
    public string upload_log_url { get; set; }
    public string upload_tip_url { get; set; }
    public string upload_data_url { get; set; }
    public string upload_stat_url { get; set; }
    public string upload_apm_url { get; set; }
    public string upload_event_url { get; set; }
    public bool new_login_player { get; set; }

    /// <summary>
    /// Each getter returns its property as set. A tag that was never set leaves null, or false for
    /// new_login_player.
    /// </summary>
    public string GetUploadLogUrl() { return upload_log_url; }
    public string GetUploadTipUrl() { return upload_tip_url; }
    public string GetUploadDataUrl() { return upload_data_url; }
    public string GetUploadStatUrl() { return upload_stat_url; }
    public string GetUploadApmUrl() { return upload_apm_url; }
    public string GetUploadEventUrl() { return upload_event_url; }
    public bool isNewLoginPlayer() { return new_login_player; }
}
