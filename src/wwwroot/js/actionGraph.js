/*
 * actionGraph.js - browser side of the action editor's node graph.
 *
 * Plain script (no module, no library). The Blazor components call these functions by bare name,
 * so each one is a global on window:
 *
 *   initDrag()                          set up the listeners (idempotent)
 *   InitDrag(nodeId)                    same, called per node; queues a redraw
 *   DrawLine(fromId, toId, kind?)       join an exit of fromId to the input of toId
 *   removeLine(parentId, childId)       drop that line
 *   removeLines()                       drop every line, the trailing line and highlights
 *   redrawLines()                       recompute every line from the DOM
 *   SetTrailingPoint(nodeId, dragMode)  line from the dragged anchor to the pointer
 *   RemoveTrailingPoint()               drop the trailing line
 *   highLightLine(parentId, childId)    highlight that line
 *   deHighlight()                       clear every highlight
 *   getElementPosition(nodeId)          -> { position, top, left } (deserializes to GraphPosition)
 *   downloadFromByteArray({ byteArray, fileName }) -> true when the file was handed to the browser
 *
 * DOM it works on (rendered by NodeGraphComponent / GraphEditorComponent):
 *   .graph-main-frame                  the canvas; lines are clipped to its visible box
 *   .graph-node#<INodeGraph.Id>        one node, positioned by inline position/top/left
 *   .handler-bar.input / .output / .output.false(.second-child) / .output.third-child  anchors
 *   .no-drag, [draggable]              never start a node move
 *
 * Ports (fixed, so a line does not jump when its anchor disappears after linking):
 *   input = left edge middle, first exit = right edge middle,
 *   second exit = bottom edge centre, third exit = top edge centre.
 * A small default stylesheet placing the anchors there is put first in <head>, so any
 * application stylesheet overrides it.
 *
 * Lines live in one <svg> fixed over the viewport (pointer-events: none), appended to <body>
 * so that no Blazor-owned element gets a foreign child. They are recomputed from the nodes'
 * boxes on every DOM change, scroll and resize, so they follow moves and re-renders.
 */
(function () {
    'use strict';

    var SVG_NS = 'http://www.w3.org/2000/svg';
    var LINE_COLOR = '#6c757d';
    var HIGHLIGHT_COLOR = '#fd7e14';
    var TRAIL_COLOR = '#0d6efd';
    var MOVE_THRESHOLD = 4; // px the pointer must travel before a mousedown becomes a move

    var lines = new Map();  // "from>to" -> { from, to, kind, path, highlighted }
    var trailing = null;    // { nodeId, mode, x, y, path }
    var move = null;        // node move in progress
    var lastPositions = {}; // nodeId -> last position read, for nodes no longer in the DOM
    var svg = null;
    var style = null;
    var initialised = false;
    var redrawQueued = false;
    var swallowClick = false;

    var DEFAULT_CSS =
        '.graph-node{position:relative}' +
        '.graph-node .handler-bar{position:absolute;width:14px;height:14px;box-sizing:border-box;' +
        'border-radius:50%;background:' + TRAIL_COLOR + ';border:2px solid #fff;' +
        'box-shadow:0 0 0 1px ' + TRAIL_COLOR + ';cursor:crosshair;z-index:2}' +
        '.graph-node .handler-bar.input{left:-7px;top:calc(50% - 7px)}' +
        '.graph-node .handler-bar.output{right:-7px;top:calc(50% - 7px)}' +
        '.graph-node .handler-bar.output.false{right:auto;top:auto;left:calc(50% - 7px);bottom:-7px}' +
        '.graph-node .handler-bar.output.false.third-child{bottom:auto;top:-7px}' +
        '.graph-node .floating-label{position:absolute;font-size:.75em;white-space:nowrap;pointer-events:none}' +
        '.graph-node .floating-label.output.true{left:100%;top:50%;margin:-1.6em 0 0 8px}' +
        '.graph-node .floating-label.output.false{top:100%;left:50%;margin:4px 0 0 10px}' +
        '.graph-node .no-drop-zone{position:absolute;top:0;right:0;bottom:0;left:0;z-index:3;cursor:no-drop}';

    // ---------- set-up ----------

    function init() {
        if (!document.body) {
            return;
        }
        ensureElements();
        if (initialised) {
            return;
        }
        initialised = true;

        // Any DOM change outside our own svg may have moved a node: redraw on the next frame.
        new MutationObserver(function (mutations) {
            for (var i = 0; i < mutations.length; i++) {
                var t = mutations[i].target;
                if (!(svg && (t === svg || svg.contains(t))) && t !== style) {
                    scheduleRedraw();
                    return;
                }
            }
        }).observe(document.documentElement, {
            childList: true, subtree: true, attributes: true, attributeFilter: ['style', 'class']
        });

        window.addEventListener('scroll', scheduleRedraw, true);
        window.addEventListener('resize', scheduleRedraw);

        // Node move. Capture phase, because nodes stop mousedown from bubbling.
        document.addEventListener('mousedown', onMouseDown, true);
        document.addEventListener('mousemove', onMouseMove, true);
        document.addEventListener('mouseup', onMouseUp, true);
        document.addEventListener('click', onClick, true);

        // Trailing line. During a native drag only drag events carry the pointer; nodes stop
        // dragover from bubbling, so listen in the capture phase.
        document.addEventListener('dragover', onDragOver, true);
        document.addEventListener('drop', clearTrailing, true);
        document.addEventListener('dragend', clearTrailing, true);
    }

    /** (Re)creates the stylesheet and the svg; enhanced navigation may have removed them. */
    function ensureElements() {
        if (!style) {
            style = document.createElement('style');
            style.id = 'action-graph-default-css';
            style.textContent = DEFAULT_CSS;
        }
        if (!style.isConnected && document.head) {
            document.head.insertBefore(style, document.head.firstChild);
        }
        if (!svg) {
            svg = document.createElementNS(SVG_NS, 'svg');
            svg.id = 'action-graph-lines';
            svg.setAttribute('aria-hidden', 'true');
            svg.style.cssText = 'position:fixed;left:0;top:0;width:100%;height:100%;' +
                'overflow:visible;pointer-events:none;z-index:1;';
        }
        if (!svg.isConnected) {
            document.body.appendChild(svg);
        }
    }

    function newPath() {
        var p = document.createElementNS(SVG_NS, 'path');
        p.setAttribute('fill', 'none');
        svg.appendChild(p);
        return p;
    }

    // ---------- geometry ----------

    function portOf(kind) {
        if (kind === 'OutputSecond') return 'second';
        if (kind === 'OutputThird') return 'third';
        return 'first'; // "Output", "Input" (parent's first exit), or none
    }

    /** Point and outward direction of a port of a node element, in client coordinates. */
    function anchor(el, port) {
        var r = el.getBoundingClientRect();
        switch (port) {
            case 'in': return { x: r.left, y: r.top + r.height / 2, dx: -1, dy: 0 };
            case 'second': return { x: r.left + r.width / 2, y: r.bottom, dx: 0, dy: 1 };
            case 'third': return { x: r.left + r.width / 2, y: r.top, dx: 0, dy: -1 };
            default: return { x: r.right, y: r.top + r.height / 2, dx: 1, dy: 0 };
        }
    }

    /** Cubic curve leaving a along its direction and entering b against its direction. */
    function curve(a, b) {
        var d = Math.max(40, Math.hypot(b.x - a.x, b.y - a.y) / 2);
        return 'M' + r1(a.x) + ',' + r1(a.y) +
            ' C' + r1(a.x + a.dx * d) + ',' + r1(a.y + a.dy * d) +
            ' ' + r1(b.x + b.dx * d) + ',' + r1(b.y + b.dy * d) +
            ' ' + r1(b.x) + ',' + r1(b.y);
    }

    function r1(n) {
        return Math.round(n * 10) / 10;
    }

    /** A node element that is in the DOM and shown, or null. */
    function shownNode(id) {
        var el = id ? document.getElementById(id) : null;
        if (!el || el.getClientRects().length === 0) return null;
        var v = getComputedStyle(el).visibility;
        return v === 'hidden' || v === 'collapse' ? null : el;
    }

    // ---------- drawing ----------

    function scheduleRedraw() {
        if (redrawQueued) return;
        redrawQueued = true;
        requestAnimationFrame(function () {
            redrawQueued = false;
            redraw();
        });
    }

    function redraw() {
        if (!document.body) return;
        ensureElements();

        var frame = document.querySelector('.graph-main-frame');
        svg.style.display = frame ? '' : 'none';
        if (!frame) return;
        var fr = frame.getBoundingClientRect();
        svg.style.clipPath = fr.width > 0 && fr.height > 0
            ? 'inset(' + Math.max(0, fr.top) + 'px ' + Math.max(0, window.innerWidth - fr.right) + 'px ' +
              Math.max(0, window.innerHeight - fr.bottom) + 'px ' + Math.max(0, fr.left) + 'px)'
            : '';

        lines.forEach(function (line) {
            var from = shownNode(line.from);
            var to = shownNode(line.to);
            if (!from || !to) {
                line.path.style.display = 'none';
                return;
            }
            line.path.style.display = '';
            line.path.setAttribute('d', curve(anchor(from, portOf(line.kind)), anchor(to, 'in')));
            line.path.setAttribute('stroke', line.highlighted ? HIGHLIGHT_COLOR : LINE_COLOR);
            line.path.setAttribute('stroke-width', line.highlighted ? '3' : '2');
        });

        if (trailing) {
            var node = shownNode(trailing.nodeId);
            if (!node || trailing.x === null) {
                trailing.path.style.display = 'none';
                return;
            }
            var pointer = { x: trailing.x, y: trailing.y, dx: 0, dy: 0 };
            trailing.path.style.display = '';
            trailing.path.setAttribute('d', trailing.mode === 'Input'
                ? curve(pointer, anchor(node, 'in'))
                : curve(anchor(node, portOf(trailing.mode)), pointer));
        }
    }

    function lineKey(from, to) {
        return from + '>' + to;
    }

    function clearTrailing() {
        if (trailing) {
            trailing.path.remove();
            trailing = null;
        }
    }

    // ---------- node move ----------

    function onMouseDown(e) {
        if (e.button !== 0 || !e.target.closest) return;
        var node = e.target.closest('.graph-node');
        if (!node || e.target.closest(
            '.no-drag, [draggable="true"], button, input, select, textarea, a, label, [contenteditable]')) {
            return;
        }
        var cs = getComputedStyle(node);
        move = {
            node: node,
            x: e.clientX,
            y: e.clientY,
            left: parseFloat(cs.left) || 0,
            top: parseFloat(cs.top) || 0,
            isStatic: cs.position === 'static',
            moving: false
        };
    }

    function onMouseMove(e) {
        if (!move) return;
        var dx = e.clientX - move.x;
        var dy = e.clientY - move.y;
        if (!move.moving) {
            if (Math.abs(dx) + Math.abs(dy) < MOVE_THRESHOLD) return;
            move.moving = true;
            move.zIndex = move.node.style.zIndex;
            if (move.isStatic) move.node.style.position = 'relative';
            move.node.style.zIndex = '10'; // keeps the pointer over this node until mouseup
        }
        e.preventDefault();
        if (window.getSelection) window.getSelection().removeAllRanges(); // no text selection while moving
        move.node.style.left = Math.round(move.left + dx) + 'px';
        move.node.style.top = Math.round(move.top + dy) + 'px';
        scheduleRedraw();
    }

    function onMouseUp() {
        if (!move) return;
        if (move.moving) {
            move.node.style.zIndex = move.zIndex;
            lastPositions[move.node.id] = readPosition(move.node);
            swallowClick = true; // the click after a move is not a click on the node
            setTimeout(function () { swallowClick = false; }, 0);
            scheduleRedraw();
        }
        move = null;
    }

    function onClick(e) {
        if (swallowClick) {
            swallowClick = false;
            e.stopPropagation();
            e.preventDefault();
        }
    }

    function onDragOver(e) {
        if (!trailing) return;
        trailing.x = e.clientX;
        trailing.y = e.clientY;
        scheduleRedraw();
    }

    function readPosition(el) {
        var cs = getComputedStyle(el);
        return {
            position: el.style.position || cs.position,
            top: roundPx(el.style.top || cs.top),
            left: roundPx(el.style.left || cs.left)
        };
    }

    function roundPx(value) {
        return /px$/.test(value) ? Math.round(parseFloat(value)) + 'px' : value;
    }

    // ---------- byte download ----------

    function toBytes(data) {
        if (data instanceof Uint8Array) return data;
        if (data instanceof ArrayBuffer) return new Uint8Array(data);
        if (Array.isArray(data)) return Uint8Array.from(data);
        var binary = atob(String(data || '')); // System.Text.Json writes byte[] as base64
        var bytes = new Uint8Array(binary.length);
        for (var i = 0; i < binary.length; i++) bytes[i] = binary.charCodeAt(i);
        return bytes;
    }

    // ---------- the functions the components call ----------

    window.initDrag = function () {
        init();
        scheduleRedraw();
    };

    window.InitDrag = window.initDrag; // any .graph-node can be moved; the node's id needs no set-up

    window.DrawLine = function (fromId, toId, kind) {
        if (!fromId || !toId) return;
        init();
        var key = lineKey(fromId, toId);
        var line = lines.get(key);
        if (!line) {
            line = { from: fromId, to: toId, path: newPath(), highlighted: false };
            lines.set(key, line);
        }
        line.kind = kind || 'Output';
        scheduleRedraw();
    };

    window.removeLine = function (parentId, childId) {
        var key = lineKey(parentId, childId);
        var line = lines.get(key);
        if (line) {
            line.path.remove();
            lines.delete(key);
        }
    };

    window.removeLines = function () {
        lines.forEach(function (line) { line.path.remove(); });
        lines.clear();
        clearTrailing();
    };

    window.redrawLines = function () {
        init();
        redraw();
    };

    window.SetTrailingPoint = function (nodeId, dragMode) {
        init();
        clearTrailing();
        var path = newPath();
        path.setAttribute('stroke', TRAIL_COLOR);
        path.setAttribute('stroke-width', '2');
        path.setAttribute('stroke-dasharray', '6 4');
        trailing = { nodeId: nodeId, mode: dragMode, x: null, y: null, path: path };
        scheduleRedraw();
    };

    window.RemoveTrailingPoint = clearTrailing;

    window.highLightLine = function (parentId, childId) {
        var line = lines.get(lineKey(parentId, childId));
        if (line) {
            line.highlighted = true;
            scheduleRedraw();
        }
    };

    window.deHighlight = function () {
        lines.forEach(function (line) { line.highlighted = false; });
        scheduleRedraw();
    };

    window.getElementPosition = function (nodeId) {
        var el = document.getElementById(nodeId);
        if (!el) return lastPositions[nodeId] || null;
        var position = readPosition(el);
        lastPositions[nodeId] = position;
        return position;
    };

    window.downloadFromByteArray = function (options) {
        try {
            var data = options.byteArray !== undefined ? options.byteArray : options.ByteArray;
            var fileName = options.fileName || options.FileName || 'download';
            var url = URL.createObjectURL(new Blob([toBytes(data)], { type: 'application/octet-stream' }));
            var link = document.createElement('a');
            link.href = url;
            link.download = fileName;
            link.style.display = 'none';
            document.body.appendChild(link);
            link.click();
            link.remove();
            setTimeout(function () { URL.revokeObjectURL(url); }, 1000);
            return true;
        } catch (err) {
            console.error('downloadFromByteArray failed', err);
            return false;
        }
    };

    if (document.readyState === 'loading') {
        document.addEventListener('DOMContentLoaded', init);
    } else {
        init();
    }
})();
