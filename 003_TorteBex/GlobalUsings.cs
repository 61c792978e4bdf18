// The reservation status enum under the other names the reports give it.
global using ReservationStatuss = BelraBex.SdlDBEnums.ReservationStatus;
global using ReservationStatus = BelraBex.SdlDBEnums.ReservationStatus;
