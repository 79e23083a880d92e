global using Pelvevan.Blazor.Core;
global using Pelvevan.Core.BusinessControllers.Actions;
