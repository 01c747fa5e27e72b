CREATE TABLE [ReceiptRecord] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [MemberID] integer, [HandoverOrderId] integer, [HandoverContentCode] VARCHAR(50), [TrackingNumber] VARCHAR(50), [HandoverContentId] integer, [PickupAddressID]  integer, [ReturnAddressID]  integer, [AppointmentType] tinyint, [Quantity] integer, DomesticLogisticsCompany VARCHAR(50), DomesticLogisticsCompanyId integer, DomesticTrackingNo VARCHAR(50));
CREATE TABLE [PackageRecord] (
  [Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [ShopID] integer, [ExceptionCode] VARCHAR(100), [MaxState]  tinyint, [MinState]  tinyint);
