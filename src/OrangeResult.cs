/*
 * Holds the outcome of an operation: a code, a detail code and a message. When no message is
 * passed, the constructor looks up the code in ResultCode and fills a fixed English text through
 * SetResultMessageWithCode. IsSuccess looks only at the raw code.
 */
using CaldaNix.Internal;

public class OrangeResult
{
    private int _resultCode;
    private int _detailResultCode;
    /// <summary>
    /// Starts as an empty string, so Message is never null.
    /// </summary>
    private string _resultMessage = "";

    public OrangeResult(int resultCode, string resultMessage = null, int detailResultCode = 0)
    {
        _resultCode = resultCode;
        _detailResultCode = detailResultCode;

        // Only a null message triggers the lookup. Passing an empty string keeps it empty.
        if (resultMessage == null)
        {
            // IsDefined guards the cast, so a code with no matching ResultCode member leaves
            // Message empty.
            if (System.Enum.IsDefined(typeof(ResultCode), resultCode))
                SetResultMessageWithCode((ResultCode)resultCode);
        }
        else
            _resultMessage = resultMessage;
    }

    public int Code
    {
        get
        {
            return _resultCode;
        }
    }

    public string Message
    {
        get
        {
            return _resultMessage;
        }
    }

    public int DetailCode
    {
        get
        {
            return _detailResultCode;
        }
    }

    private void SetResultMessageWithCode(ResultCode resultCode)
    {
        switch (resultCode)
        {
            // For example, new OrangeResult((int)ResultCode.RESULT_INVALID_PARAMETER) arrives at
            // the RESULT_INVALID_PARAMETER case below and gets 'Invalid parameter.'.
            case ResultCode.RESULT_SUCCESS:
                _resultMessage = "Success.";
                break;
            case ResultCode.RESULT_REQUEST_TIMEOUT:
                _resultMessage = "Failed to get response by request timeout.";
                break;
            case ResultCode.RESULT_INVALID_PARAMETER:
                _resultMessage = "Invalid parameter.";
                break;
            case ResultCode.RESULT_SERVER_ERROR:
                _resultMessage = "Server error occurred";
                break;
            case ResultCode.RESULT_NOT_EQUAL_TRANSACTION_ID:
                _resultMessage = "Transaction ID of response message is different.";
                break;
            case ResultCode.RESULT_NOT_SUPPORT_DOMAIN:
                _resultMessage = "Not supported domain.";
                break;
            case ResultCode.RESULT_DUPLICATED_REQUEST:
                _resultMessage = "Duplicated request.";
                break;
            case ResultCode.RESULT_NOT_INITIALIZED:
                _resultMessage = "Not initialized.";
                break;
            case ResultCode.RESULT_NOT_REGISTERED_IN_HSA:
                _resultMessage = "Not registered info in HSA.";
                break;
            case ResultCode.RESULT_AUTH_FAILURE_TOAST_AUTHENTICATION:
                _resultMessage = "Failed to authenticate with Toast";
                break;
            case ResultCode.RESULT_FACEBOOK_FAILURE_LOGIN:
                _resultMessage = "Failed to login with facebook.";
                break;
            case ResultCode.RESULT_FACEBOOK_FAILURE_CANVAS_PAY:
                _resultMessage = "Failed to pay with facebook.";
                break;
            case ResultCode.RESULT_FACEBOOK_FAILURE_GET_USERINFO:
                _resultMessage = "Failed to get facebook user info.";
                break;
            case ResultCode.RESULT_PLAYER_INVALID_PHOTOSERVER_URL:
                _resultMessage = "Invalid photo server URL.";
                break;
            case ResultCode.RESULT_PAYMENT_INVALID_TRANSACTION_ID:
                _resultMessage = "Invalid payment transaction ID.";
                break;
            case ResultCode.RESULT_PAYMENT_INVALID_REQUEST_ID:
                _resultMessage = "Invalid request ID.";
                break;
            case ResultCode.RESULT_PAYMENT_INVALID_PRODUCT_URL:
                _resultMessage = "Invalid product URL.";
                break;
            // This member and any member without a case keep the empty message, so any text for
            // them must come through the constructor.
            case ResultCode.RESULT_ERROR_HTTP_STATUS:
                break;
        }
    }

    public bool IsSuccess()
    {
        // Decided by the raw code alone; DetailCode and Message play no part.
        return _resultCode == 0;
    }

} // end of OrangeResult
