<%@ Page Language="C#" AutoEventWireup="true" Inherits="DraneVan.Pages.D_CNG.gas_Table_Cal" %>
