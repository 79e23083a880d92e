// Stand-in for Syncfusion Blazor's browser script: the little the stand-in needs. A context menu
// opens on right-click (contextmenu event) of its target element and closes on a mouse-down
// outside it or on Escape.
const menus = new Map();

function matches(target, selector) {
    if (!target || !selector) return false;
    if (selector.startsWith('#')) {
        const id = selector.substring(1);
        for (let el = target; el && el.nodeType === 1; el = el.parentElement) {
            if (el.id === id) return true;
        }
        return false;
    }
    try {
        return target.closest(selector) !== null;
    } catch {
        return false;
    }
}

export function attachContextMenu(selector, menuId, dotnet) {
    detachContextMenu(menuId);
    const onContextMenu = e => {
        if (!matches(e.target, selector)) return;
        e.preventDefault();
        const open = () => dotnet.invokeMethodAsync('OpenFromBrowser', e.clientX, e.clientY).catch(() => { });
        // Linux and macOS raise contextmenu on mouse-down: open once the button is up, as on Windows,
        // so that a mouse-up handler of the target (a graph node closes open menus there) runs first.
        if (e.buttons & 2) document.addEventListener('mouseup', () => setTimeout(open, 0), { once: true, capture: true });
        else open();
    };
    const onMouseDown = e => {
        const menu = document.getElementById(menuId);
        if (menu && !menu.contains(e.target)) dotnet.invokeMethodAsync('CloseFromBrowser').catch(() => { });
    };
    const onKeyDown = e => {
        if (e.key === 'Escape' && document.getElementById(menuId)) dotnet.invokeMethodAsync('CloseFromBrowser').catch(() => { });
    };
    document.addEventListener('contextmenu', onContextMenu);
    document.addEventListener('mousedown', onMouseDown, true);
    document.addEventListener('keydown', onKeyDown);
    menus.set(menuId, { onContextMenu, onMouseDown, onKeyDown });
}

export function detachContextMenu(menuId) {
    const m = menus.get(menuId);
    if (!m) return;
    document.removeEventListener('contextmenu', m.onContextMenu);
    document.removeEventListener('mousedown', m.onMouseDown, true);
    document.removeEventListener('keydown', m.onKeyDown);
    menus.delete(menuId);
}
