/*
 * Wraps the feedback and ticket endpoints: reading dictionary items, uploading and deleting
 * feedback images, and submitting a feedback question. The image calls go to two back ends, each
 * with its own header. FeedBackUpImg and FeedBackDelImg use AuthorizationHeader, while UploadImg
 * and DelImg use QuestionAuthorizationHeader. Failed or unreadable replies are mapped to null or
 * false for the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Handlers;
using System.Threading.Tasks;
using pelriLin.Windows;
using vClientManage.Common;

namespace pelriLin.tools
{
    /// <summary>
    /// 上传反馈图片（工单系统）的返回
    /// </summary>
    public class FeedBackImgUrl
    {
        /// <summary>
        /// The only field read from the ticket system's upload reply; SendAddFeedBackImg returns it
        /// only when the reply succeeds.
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// 问题反馈、工单图片
    /// </summary>
    public static partial class CloudPhoneBLL
    {
        /// <summary>
        /// 反馈的字典项（problem_feedback_type：问题类型）
        /// </summary>
        public static async Task<List<FeedbackType>> GetFeedbackType(string type)
        {
            // A null type is sent as an empty value, and the text is escaped, so a value such as
            // "a&b" becomes "a%26b" and cannot add extra query fields.
            var res = await ApiGet<ApiResult<List<FeedbackType>>>(ApiUri.Feedbacktype + "?type=" + Uri.EscapeDataString(type ?? ""));
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 反馈的字典项（mobile_phone_other：可选的其他云手机项）
        /// </summary>
        public static async Task<List<CloudPhoneObj>> GetFeedbackPhoneType(string type)
        {
            // Same endpoint and query as GetFeedbackType. Only the element type the reply is read
            // into differs, so the caller's type value must match the list shape expected here.
            var res = await ApiGet<ApiResult<List<CloudPhoneObj>>>(ApiUri.Feedbacktype + "?type=" + Uri.EscapeDataString(type ?? ""));
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 上传反馈图片到文件服务器，data 为图片ID（code 为 0 成功）
        /// </summary>
        public static async Task<Delreply> SendFeedBackImg(string path, Action<object, HttpProgressEventArgs> progress)
        {
            // The dictionary maps the form field name "file" to the local path, and progress is
            // passed straight through. The reply is read as Delreply with no success check, so the
            // caller must inspect code.
            var json = await Http.PostFileBar(ApiUri.FeedBackUpImg, new Dictionary<string, string> { { "file", path } }, progress, VContext.AuthorizationHeader);
            return json.Json<Delreply>();
        }

        /// <summary>
        /// 删除文件服务器上的反馈图片
        /// </summary>
        public static async Task<bool> DelFeedBackImg(List<string> idList)
        {
            // The id list is sent as a JSON array body. A null or unreadable reply counts as
            // failure, as does any code other than 0.
            var json = await Http.PostAsync(ApiUri.FeedBackDelImg, idList.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);
            var res = json.Json<Delreply>();
            return res != null && res.code == 0;
        }

        /// <summary>
        /// 提交问题反馈
        /// </summary>
        public static async Task<bool> SubmitFeedBackQuestion(int problemTypeValue, string problemMessage, string diskName, string contactPhone, string versionNumber, string deviceType, string deviceBrand, string equipmentVersion, string resolution, List<winFeedBack.PictureList> pictureList)
        {
            // Each anonymous member takes its parameter's name, so renaming a parameter changes
            // the field name built into the body.
            var res = await ApiPost<ApiResult>(ApiUri.FeedBack, new
            {
                problemTypeValue,
                problemMessage,
                diskName,
                contactPhone,
                versionNumber,
                deviceType,
                deviceBrand,
                equipmentVersion,
                resolution,
                pictureList
            });
            // Null is passed in place of Msg, so no server message reaches the caller; only the
            // bool comes back.
            return ApiOk(res, null);
        }

        /// <summary>
        /// 上传工单追加反馈的图片（工单系统），失败返回 null
        /// </summary>
        public static async Task<FeedBackImgUrl> SendAddFeedBackImg(string path, Action<object, HttpProgressEventArgs> progress)
        {
            var json = await Http.PostFileBar(ApiUri.UploadImg, new Dictionary<string, string> { { "file", path } }, progress, VContext.QuestionAuthorizationHeader);
            var res = json.Json<ApiResult<FeedBackImgUrl>>();
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 删除工单系统上的图片（多个地址以逗号分隔）
        /// </summary>
        public static async Task<bool> DelFeedBackImgNew(string picture)
        {
            // Blank input returns false without sending any request.
            if (string.IsNullOrWhiteSpace(picture))
            {
                return false;
            }
            // Trim removes only leading and trailing commas, so ",a.png,b.png," becomes
            // "a.png,b.png" and the inner separators stay.
            var json = await Http.DeleteAsync(ApiUri.DelImg, new { picture = picture.Trim(',') }.ToJson(), "application/json", VContext.QuestionAuthorizationHeader);
            var res = json.Json<ApiResult>();
            return res != null && res.IsSuccess;
        }
    }
}
