/* Stand-in for the iOS App Store plugin that iOSPlug reaches through DllImport("__Internal").
 * There is no App Store here: every purchase is answered unpaid (ResultBuyItemFailed) and a
 * restore gives back nothing. Answers go to the named object as Unity's UnitySendMessage does. */
#include <stddef.h>

typedef void (*send_message_fn)(const char *object, const char *method, const char *message);

static send_message_fn send_message = NULL;
static const char *PLUG_OBJECT = "iOSPlug";
/* SKErrorPaymentNotAllowed: the payment was not made */
static const char *UNPAID = "3";

void UnityStub_SetSendMessage(send_message_fn fn) { send_message = fn; }

static void UnitySendMessage(const char *object, const char *method, const char *message)
{
    if (send_message != NULL) send_message(object, method, message);
}

int iOSInit(void) { return send_message != NULL; }

void iOSReqBuyItem(const char *itemID)
{
    (void)itemID;
    UnitySendMessage(PLUG_OBJECT, "ResultBuyItemFailed", UNPAID);
}

void iOSReqRestoreTransactions(void)
{
    UnitySendMessage(PLUG_OBJECT, "ResultRestoreItemStart", "");
    UnitySendMessage(PLUG_OBJECT, "ResultRestoreItemEnd", "");
}
