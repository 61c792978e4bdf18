// The names some reports give to classes of BelraBex.
global using SdlPaymentType = BelraBex.GarletorPaymentType;
global using SdlExpenseType = BelraBex.GarletorExpenseType;
// The reservation status enum under the name the reports give it.
global using ReservationStatus = BelraBex.SdlDBEnums.ReservationStatus;
