/* Stand-in for the Elzab fiscal printer driver library (elzabdr.dll, loaded by Mono as
 * libelzabdr.so): no device is driven; every document it is sent goes to the journal. Only the
 * entries the program calls are here; each answers 0 (success) unless FISKAL_FAIL names it. */
#include <stdio.h>
#include <string.h>
#include "../journal.h"

#define D "elzab"
#define CALL(name) if (journal_fails(name)) return 3

int CommunicationInit(int port, int speed, int timeout) { CALL("CommunicationInit"); journal_write(D, "test", "\tport=%d", port); return 0; }
int CommunicationInit2(const char *ip, int port, int timeout) { CALL("CommunicationInit2"); journal_write(D, "test", "\tport=%s:%d", ip, port); return 0; }
int CommunicationEnd(void) { return 0; }
int SetDebugMode(void) { return 0; }
int ClearDebugMode(void) { return 0; }

int ReceiptBegin(void) { CALL("ReceiptBegin"); journal_write(D, "open", "\tdocument=receipt"); return 0; }

int pInvoiceBeginEx(const char *number, const char *description, int copies, int signature,
    const char *i1, const char *i2, const char *i3, const char *i4, const char *i5, const char *i6, const char *issuer,
    const char *r1, const char *r2, const char *r3, const char *r4, const char *r5, const char *r6, const char *recipient,
    const char *deadline, const char *payment)
{
    CALL("pInvoiceBeginEx");
    journal_write(D, "open", "\tdocument=invoice\tnumber=%s\tcopies=%d\tbuyer=%s|%s|%s|%s|%s|%s\tpayment=%s", number ? number : "", copies,
        r1 ? r1 : "", r2 ? r2 : "", r3 ? r3 : "", r4 ? r4 : "", r5 ? r5 : "", r6 ? r6 : "", payment ? payment : "");
    return 0;
}

/* Rate 1..7 is A..G; quantity in thousandths, price in grosze. */
int pReceiptItemEx(int sale, const char *name, int rate, int discountFollows, int quantity, int decimals, const char *unit, int price)
{
    CALL("pReceiptItemEx");
    journal_write(D, "line", "\tname=%s\tqty=%.3f\tunit=%s\tvat=%c\tprice=%.2f\tvalue=%.2f", name, quantity / 1000.0, unit ? unit : "",
        rate >= 1 && rate <= 7 ? 'A' + rate - 1 : '?', price / 100.0, (double)price * quantity / 1000.0 / 100.0);
    return 0;
}

int DiscountOrSurcharge(int discount, int amount) { CALL("DiscountOrSurcharge"); journal_write(D, "discount", "\tamount=%.2f", amount / 100.0); return 0; }
int pReceiptPurchaserNIP(const char *nip) { CALL("pReceiptPurchaserNIP"); journal_write(D, "nip", "\tvalue=%s", nip); return 0; }

int pFillLines(int number, const char *line, int *freeLines)
{
    CALL("pFillLines");
    if (freeLines) *freeLines = 2;
    journal_write(D, number == 12 ? "sysnum" : "text", "\tvalue=%s", line);
    return 0;
}

int pFillPayment(int number, const char *name, int total, int rest) { CALL("pFillPayment"); journal_write(D, "payment", "\tcode=%d\tname=%s\tamount=%.2f", number, name, total / 100.0); return 0; }
int ReceiptEnd(int discount) { CALL("ReceiptEnd"); journal_write(D, "close", ""); return 0; }
int ReceiptCancel(void) { journal_write(D, "cancel", ""); return 0; }
int OpenDrawer(int number) { CALL("OpenDrawer"); journal_write(D, "drawer", ""); return 0; }
int _pWriteECRCashierCode(int code, const char *cashier) { CALL("_pWriteECRCashierCode"); journal_write(D, "cashier-in", "\tname=%s\ttill=%d", cashier, code); return 0; }

int pErrMessage(int number, char *message) { if (message) sprintf(message, "Elzab error %d", number); return 0; }
int pReadClock(char *time) { if (time) strcpy(time, "2026-01-01 00:00"); return 0; }
