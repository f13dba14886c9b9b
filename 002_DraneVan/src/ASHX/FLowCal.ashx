<%@ WebHandler Language="C#" Class="DraneVan.ASHX.FLowCal" %>
