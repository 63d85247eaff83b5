/*
 * Application-wide hooks held as public static delegate fields, so any code can assign, combine or
 * invoke them. Each field stays null until a handler is attached, so callers must check for null
 * before invoking.
 */
using System;
using System.Collections.Generic;
using peldavik.windows.dzfp.Contract.Models;

namespace peldavik.windows.dzfp.Common
{
    public static class NoticeEventClass
    {
        /// <summary>
        /// Dictionary payloads carry untyped values, so handlers must cast each entry themselves.
        /// </summary>
        public static Action<Dictionary<string, object>> ImReceived;
        public static Action<Dictionary<string, object>> ConsumerReceived;
        public static Action<InvoiceHis> UpdateRedInfoUploadHis;
        public static Action<InvoiceHis> InsertInvoiceApplyHis;
        public static Action<InvoiceApply> InsertInvoiceApply;
        public static Action<InvoiceApply> DeleteInvoiceApply;
        public static Action<InvoiceHis> UpdateInvoiceApplyHis;
        public static Action<InvoiceApply> FailedInvoiceApply;
        public static Action<InvoiceHis> SuccessInvoiceApply;
        public static Action<string, string> ShowPopMsg;
        public static Action WarningInvoice;
        public static Action StopServices;
        public static Action<string, string> KPStatusProcess;

    }
}
